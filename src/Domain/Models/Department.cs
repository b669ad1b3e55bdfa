/*
 * Department with an optional Sigur id, which DepartmentProfile pairs with DepartmentDTO.Id.
 */
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Domain.Models;

public class Department : DepartmentBase
{
    public int? SigurId { get; set; }
}
