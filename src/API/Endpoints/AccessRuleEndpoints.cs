// ReSharper disable InconsistentNaming
namespace Syberia.Integration.Sigur.API.Endpoints;

/// <summary>
/// Route constants for access-rule requests and for binding employees or vehicles to access rules.
/// </summary>
internal abstract class AccessRuleEndpoints
{
    internal const string GroupBase = "/api/v1/accessrules";
    internal const string Vehicle = "/api/v1/bindings/vehicles-accessrules";
    internal const string Employee = "/api/v1/bindings/employees-accessrules";
    /// <summary>
    /// The Unsigned paths are the matching binding paths with /delete appended.
    /// </summary>
    internal const string EmployeeUnsigned = "/api/v1/bindings/employees-accessrules/delete";
    internal const string VehicleUnsigned = "/api/v1/bindings/vehicles-accessrules/delete";
}
