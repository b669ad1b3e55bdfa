/*
 * Route constants for access-point requests: listing, the hierarchy, and binding or unbinding
 * vehicles, employees and access rules to access points.
 */
namespace Syberia.Integration.Sigur.API.Endpoints;

internal abstract class AccessPointEndpoints
{
    internal const string GroupBase = "/api/v1/accesspoints";
    internal const string HierarchyBase = "/api/v1/accesspoints/hierarchy";
    internal const string VehicleBase = "/api/v1/bindings/vehicles-accesspoints";
    internal const string EmployeeBase = "/api/v1/bindings/employees-accesspoints";
    /// <summary>
    /// Removing a binding has its own path, which is the binding path with /delete appended. Each
    /// binding path in this class has such a pair.
    /// </summary>
    internal const string DeleteVehicleBase = "/api/v1/bindings/vehicles-accesspoints/delete";
    internal const string DeleteEmployeeBase = "/api/v1/bindings/employees-accesspoints/delete";
    internal const string AccessRuleBase = "/api/v1/bindings/accessrules-accesspoints";
    internal const string DeleteAccessRuleBase = "/api/v1/bindings/accessrules-accesspoints/delete";
}
