/*
 * Department fields without an identifier. A null ParentId leaves the parent unset.
 */
namespace Syberia.Integration.Sigur.API.DTO.Base;

public class DepartmentDTOBase
{
    public string? Name { get; set; }

    public string? Description { get; set; }

    public int? ParentId { get; set; }

    public bool HasChildren { get; set; }
}
