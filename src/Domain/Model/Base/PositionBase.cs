/*
 * Position fields without the Sigur id, mapped to PositionDTOBase.
 */
namespace Syberia.Integration.Sigur.Domain.Model.Base;

public class PositionBase
{
    public string? Name { get; set; }

    public string? Description { get; set; }
}
