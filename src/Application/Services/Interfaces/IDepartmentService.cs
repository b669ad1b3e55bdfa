using Syberia.Integration.Sigur.Application.Filters;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IDepartmentService
{
    Task<int> GetDepartmentsCount();

    Task<IReadOnlyCollection<Department>> GetAllDepartmentsPaging(int offset, int limit);

    Task<Department> AddDepartment(DepartmentBase departament);

    Task<IEnumerable<Department>> CreateDepartments(IEnumerable<DepartmentBase> departments);

    Task<Department> GetDepartmentById(int departmentId);

    Task<IEnumerable<Department>> GetAllDepartments();

    Task<Department> UpdateDepartment(Department departament);

    Task<IEnumerable<Department>> UpdateDepartments(IEnumerable<Department> departaments);

    /// <summary>
    /// Удаять можно только пустой отдел (пропуска или сотрудники отдела будут проигнорированы)
    /// </summary>
    Task<bool> DeleteDepartmentById(int id);

    /// <summary>
    /// Можно удалять сразу несколько отделов с пропусками и привязанными сотрудниками
    /// Удалиение отдела(-ов) приводит к удалению принадлежащих ему пропусков
    /// Возвращает удаленные отделы
    /// </summary>
    Task<IEnumerable<Department>> DeleteDepartments(IEnumerable<Department> departaments);


    /// <summary>
    /// Удаляет отдел и все связанные с ним сущности, включая права доступа и пропуска водителей, транспортных средств и сотрудников.
    /// </summary>
    Task<bool> DeleteDepartment(Department department);

    Task<int> GetFilteredDepartmentsCount(DepartmentsCountFilter filter);

    Task<IEnumerable<Department>> GetFilteredDepartments(DepartmentsFilter filter);

    Task<IEnumerable<Department>> GetDepartmentsByName(string predicate);
}
