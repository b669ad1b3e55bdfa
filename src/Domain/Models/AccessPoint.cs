/*
 * Access point with an optional parent, a folder flag and linked access rule ids.
 */
namespace Syberia.Integration.Sigur.Domain.Models;

public class AccessPoint
{
    public int SigurId { get; set; }

    public string? Name { get; set; }

    public int? ParentId { get; set; }

    public bool IsFolder { get; set; }

    public int[] AccessRuleIds { get; set; } = [];
}
