using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

/// <summary>
/// Contract for reading access points and binding them to access rules, employees and vehicles.
/// Every entity is addressed by an int id, and bind or unbind calls take an array of access point
/// ids so several points change in one call.
/// </summary>
public interface IAccessPointsService
{
    /// <summary>
    /// Returns the access point to rule bindings of one access rule only.
    /// GetAccessPointRuleBindings returns them without a rule filter.
    /// </summary>
    Task<IEnumerable<AccessPointRuleBinding>> GetAccessPointRuleBindingsByRuleId(int accessRuleId);

    /// <summary>
    /// Получение точек доступа
    /// </summary>
    /// <returns>Коллекция точек доступа</returns>
    Task<IEnumerable<AccessPoint>> GetAccessPoints();

    /// <summary>
    /// Получение точки доступа по Id
    /// </summary>
    /// <param name="id">Идентификатор</param>
    Task<AccessPoint> GetAccessPointById(int id);

    /// <summary>
    /// Получение списка папок точек доступа
    /// </summary>
    /// <returns>Коллекция папок</returns>
    Task<IEnumerable<AccessPoint>> GetHierarchyFolders();

    /// <summary>
    /// Удаление точки доступа из объекта доступа
    /// </summary>
    /// <param name="accessRuleId">Идентификатор объекта доступа</param>
    /// <param name="accessPointsIds">Коллекция идентификаторов удаляемых точек доступа</param>
    /// <returns>Коллекция назначенных точек доступа</returns>
    Task<IEnumerable<AccessPoint>> UnSigningAccessPointFromAccessRule(int accessRuleId, int[] accessPointsIds);

    /// <summary>
    /// Добавление точки доступа к объекту доступа
    /// </summary>
    /// <param name="accessRuleId">Идентификатор объекта доступа</param>
    /// <param name="accessPointsIds">Коллекция идентификаторов точек доступа для добавления</param>
    Task SigningAccessPointFromAccessRule(int accessRuleId, int[] accessPointsIds);

    /// <summary>
    /// Ассоциирует сотрудника с указанными точками доступа
    /// </summary>
    Task AssociateAccessPointsWithEmployeeByIds(int employeeId, int[] accessPointsIds);

    /// <summary>
    /// Получение точек доступа сотрудника
    /// </summary>
    Task<IEnumerable<AccessPoint>> GetAccessPointsForEmployeeById(int employeeId);

    /// <summary>
    /// Удаляет ассоциации сотрудника с указанными точками доступа
    /// </summary>
    Task DisassociateAccessPointsWithEmployeeByIds(int employeeId, int[] accessPointsIds);

    /// <summary>
    /// Ассоциирует автомобиль с указанными точками доступа
    /// </summary>
    Task AssociateAccessPointsWithVehicleByIds(int vehicleId, int[] accessPointsIds);

    /// <summary>
    /// Получение точек доступа автомобиля
    /// </summary>
    Task<IEnumerable<AccessPoint>> GetAccessPointsForVehicleById(int vehicleId);

    /// <summary>
    /// Удаляет ассоциации автомобиля с указанными точками доступа
    /// </summary>
    Task DisassociateAccessPointsWithVehicleByIds(int vehicleId, int[] accessPointsIds);

    /// <summary>
    /// Returns bindings with no rule filter. Use GetAccessPointRuleBindingsByRuleId when only one
    /// rule's bindings are needed.
    /// </summary>
    Task<IEnumerable<AccessPointRuleBinding>> GetAccessPointRuleBindings();
}
