/*
 * Employee fields without the Sigur id; EmployeeProfile maps them to EmployeeDTOBase, and the
 * domain Employee adds SigurId on top.
 */
namespace Syberia.Integration.Sigur.Domain.Model.Base;

public class EmployeeBase
{
    /// <summary>
    /// ФИО: фамилия, имя, отчество
    /// </summary>
    public string? Name { get; set; }

    public int? DepartmentId { get; set; }

    public string? DepartmentName { get; set; }

    /// <summary>
    /// The position is held as both an id and a name, like the department above.
    /// </summary>
    public int? PositionId { get; set; }

    public string? PositionName { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// Табельный номер
    /// </summary>
    public string? TabId { get; set; }

    public bool IsBlocked { get; set; }
}
