/*
 * Route constants for listing employees and for the employee count request.
 */
namespace Syberia.Integration.Sigur.API.Endpoints;

internal class EmployeeEndpoints
{
	internal const string GroupBase = "/api/v1/employees";
	internal const string Count = "/api/v1/employees/count";
}
