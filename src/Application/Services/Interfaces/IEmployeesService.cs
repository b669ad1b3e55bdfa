using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Domain.Model.Base;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IEmployeesService
{
    Task<IReadOnlyCollection<Employee>> GetAllEmployeesPaging(int offset, int limit);

    Task<IReadOnlyCollection<Employee>> GetByTabNumber(string tabNumber);

    /// <summary>
    /// Получение коллекции карт сотрудников с учетом его карт выданных разными протоколами.
    /// Данного метод кроме карт сотрудника БД сигура возвращается коллекция карт из 1С при условии наличия данного сотрудника в 1С. (Если сотрудник есть в 1С) 
    /// </summary>
    [Obsolete("Используйте метод GetEmployeeCards вместо TryGetEmployeeCards.")]
    Task<IEnumerable<PassCard>> TryGetEmployeeCards(Employee employee);

    /// <summary>
    /// Получение коллекции карт сотрудника.
    /// </summary>
    Task<IEnumerable<PassCard>> GetEmployeeCards(Employee employee);

    Task<Employee> TryFiredEmployee(Employee employee);

    /// <summary>
    ///   Создать сотрудника, если должность уже существует, указать ее в 3 аргументе
    ///   !!!Данный метод предупреждает об ошибках при создании объекта, поэтому нужно делать try блоки
    /// </summary>
    /// <param name="admissionDocuments">Если указан, даются дополнительные условия для доступа сотрудника к групповым точкам</param>
    Task<Employee> CreateEmployee(EmployeeBase employee, Department department, Domain.Model.Position position = null, IEnumerable<AdmissionDocument> admissionDocuments = null);

    /// <summary>
    /// Удаление сотрудника по конкретному объекту
    /// </summary>
    /// <param name="employee">Сотрудник, которого нужно найти и удалить из базы</param>
    Task<bool> DeleteEmployee(Employee employee);


    Task<Employee> UpdateEmployee(Employee employee);


    Task<IEnumerable<Employee>> GetAllEmployees();

    Task<Employee?> GetEmployeeById(int id);

    Task<bool> Block(Employee employee);

    Task<bool> UnBlock(Employee employee);

    Task<IEnumerable<Employee>> GetFilteredEmployees(IEmployeeFilter filter);

    Task Archive(Employee employee, Department archiveDepartment, string? initiator = null);

    /// <summary>
    /// Метод по 1 фамилии, поиск возможных совпадений по 1 или 2 инициалам. Если инициалы не пришли, поиск по 1 фамилии
    /// </summary>
    Task<IReadOnlyCollection<EmployeeDTO>> GetByName(string name);

    /// <summary>
    /// Получения кол-ва сотрудников в БД
    /// </summary>
    Task<int> GetEmployeesCount();
}
