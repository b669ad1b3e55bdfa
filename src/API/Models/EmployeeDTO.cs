/*
 * Base employee fields plus the Id used in item paths.
 */
using Syberia.Integration.Sigur.API.Models.Bases;

namespace Syberia.Integration.Sigur.API.Models;

public class EmployeeDTO : EmployeeDTOBase
{
    public int Id { get; set; }
}
