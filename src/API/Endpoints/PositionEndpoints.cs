/*
 * Route constants for listing, creating, updating and deleting positions, each an action path
 * under api/v1/positions.
 */
namespace Syberia.Integration.Sigur.API.Endpoints;

internal class PositionEndpoints
{
    public const string GroupBase = "api/v1/positions";
    public const string Create = "api/v1/positions/create";
    public const string Delete = "api/v1/positions/delete";
    public const string Update = "api/v1/positions/update";
}
