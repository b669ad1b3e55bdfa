/*
 * Holds constant route strings for department endpoints: a base group path and four action routes
 * beneath it.
 */
namespace Syberia.Integration.Sigur.API.Endpoints;
internal class DeparmentEndpoints
{
   internal const string GroupBase = "/api/v1/departments";
   /// <summary>
   /// Each action route spells out the base path in full instead of building on GroupBase, so
   /// editing GroupBase leaves these unchanged.
   /// </summary>
   internal const string UpdateCollection = "/api/v1/departments/update";
   internal const string CreateCollection = "/api/v1/departments/create";
   internal const string DeleteCollection = "/api/v1/departments/delete";
   internal const string CountCollection = "/api/v1/departments/count";
}
