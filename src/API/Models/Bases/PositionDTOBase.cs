/*
 * Position name and description without an identifier, as posted when adding positions.
 */
namespace Syberia.Integration.Sigur.API.Models.Bases;

public class PositionDTOBase
{
    public string? Name { get; set; }

    public string? Description { get; set; }
}
