/*
 * Shared department fields with no logic; nothing here derives or checks HasChildren.
 */
namespace Syberia.Integration.Sigur.Domain.Models.Bases
{
    public class DepartmentBase
    {
        public string? Name { get; set; }
        public string? Description { get; set; }
        public int? ParentId { get; set; }
        public bool HasChildren { get; set; }
    }
}
