/*
 * Access rule fields without the Sigur id; AccessPointIds starts empty rather than null.
 */
namespace Syberia.Integration.Sigur.Domain.Models.Bases;

public class AccessRuleBase
{
    public string? Name { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// Точки доступа правила
    /// </summary>
    public int[] AccessPointIds { get; set; } = [];
}
