/*
 * Route constants for pass-card requests: listing, deletion, and binding cards to employees or
 * vehicles.
 */
namespace Syberia.Integration.Sigur.API.Endpoints;

internal class PassCardEndpoints
{
	internal const string GroupBase = "/api/v1/cards";
	internal const string AssignVehicle = "api/v1/bindings/vehicles-cards";
    internal const string AssignEmployee = "/api/v1/bindings/employees-cards";
	/// <summary>
	/// Ends with an open search= parameter, and the search text is appended after it.
	/// </summary>
	internal const string SearchCodeKey = "/api/v1/cards?search=";
	internal const string DeleteCollection = "/api/v1/cards/delete";
	internal const string DeleteEmployeeBinding = "/api/v1/bindings/employees-cards/delete";
}
