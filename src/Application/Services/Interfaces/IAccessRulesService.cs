using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

/// <summary>
/// Contract for access rules and their membership: which employees and vehicles are attached to
/// which rules, plus creating, reading, updating and deleting the rules themselves.
/// </summary>
public interface IAccessRulesService
{
    /// <summary>
    /// Получение правил доступа для автомобиля, без указания точек доступа
    /// </summary>
    Task<IEnumerable<AccessRule>> GetAccessRulesByVehicleId(int vehicleId);

    /// <summary>
    /// Reverse lookup of GetAccessRulesByVehicleId: the vehicles attached to a single access rule.
    /// </summary>
    Task<IEnumerable<Vehicle>> GetVehiclesByAccessRuleId(int accessRuleId);

    /// <summary>
    /// Detaches one vehicle from each rule listed in ruleIds. This mirrors
    /// RemoveEmployeeFromAccessRuleByIds for vehicles.
    /// </summary>
    Task RemoveVehicleFromAccessRuleByIds(int vehicleId, int[] ruleIds);

    /// <summary>
    /// Attaches one vehicle to several rules. The vehicle id comes first here.
    /// </summary>
    Task AddVehicleToAccessRuleByIds(int vehicleId, int[] accessRuleIds);

    /// <summary>
    /// Batch form for many vehicles. Both sides are arrays, and the rule ids come first, the
    /// reverse of AddVehicleToAccessRuleByIds, so positional arguments must not be swapped.
    /// </summary>
    Task AddVehiclesToAccessRules(int[] accessRuleIds, int[] vehicleIds);

    /// <summary>
    ///     Получение всех объектов доступа.
    /// </summary>
    /// <returns>Коллекция объектов доступа</returns>
    Task<IEnumerable<AccessRule>> TryGetAllAccessRules();

    /// <summary>
    /// Получение объекта доступа
    /// </summary>
    /// <param name="accessRuleId">Идентификатор объекта доступа</param>
    /// <returns>Объект доступа</returns>
    Task<AccessRule> GetAccessRuleById(int accessRuleId);

    /// <summary>
    /// Обновление объекта доступа
    /// </summary>
    /// <param name="accessRule">Объект доступа для обновления</param>
    /// <returns>
    /// Обновлённый объект доступа. Если объект доступа с указанный id не был найден - возвращает то, что передал.
    /// </returns>
    Task<AccessRule> UpdateAccessRule(AccessRule accessRule);

    /// <summary>
    /// Удаление объекта доступа
    /// </summary>
    /// <param name="accessRuleId">Идитификатор объекта доступа</param>
    /// <returns>Состояние удаления</returns>
    Task<bool> DeleteAccessRuleById(int accessRuleId);

    /// <summary>
    /// Создание объекта доступа и, в случае более одного идентификатора точки доступа, создание связей
    /// </summary>
    /// <param name="accessRuleBase">Объект доступа</param>
    /// <returns>
    /// Новосозданный объект доступа. Если объект доступа не был создан - возвращает то, что передал (обновлённый идентификатор)
    /// </returns>
    Task<AccessRule> TryCreateAccessRule(AccessRuleBase accessRuleBase);

    /// <summary>
    /// Получение правил для сотрудника
    /// </summary>
    Task<IEnumerable<AccessRule>> GetAccessRulesByEmployeeId(int employeeId);

    /// <summary>
    /// Получение Сотрудника по идентификатору объекта доступа
    /// </summary>
    /// <param name="accessRuleId">Id объекта доступа</param>
    Task<IEnumerable<Employee>> GetEmployeesByAccessRuleId(int accessRuleId);

    /// <summary>
    /// Добавление Сотрудника к объекту доступа
    /// </summary>
    /// <param name="employee">Id сотрудника</param>
    /// <param name="accessRuleIds">Id объекта доступа</param>
    Task AddEmployeeToAccessRuleByIds(int employee, int[] accessRuleIds);

    /// <summary>
    /// Удаление Сотрудника с объекта доступа
    /// </summary>
    /// <param name="employee">Id сотрудника</param>
    /// <param name="accessRuleIds">Id объекта доступа</param>
    Task RemoveEmployeeFromAccessRuleByIds(int employee, int[] accessRuleIds);

    /// <summary>
    /// Batch form for many employees. The rule ids come first, the reverse of
    /// AddEmployeeToAccessRuleByIds.
    /// </summary>
    Task AddEmployeesToAccessRules(int[] accessRuleIds, int[] employeeIds);
}
