using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IVehicleService
{
    Task<IReadOnlyCollection<Vehicle>> GetVehiclesPaging(int offset, int limit);

    Task Archive(Vehicle vehicle, Department archiveDepartment, string? initiator = null);

    /// <summary>
    ///  После удаления карты и привязанных к ней автомобилей сигер обновляет state данной карты
    ///  на 0 (не созданная, но в базе не удаляется) и связанных с ней зонах, что позволяет этой карте
    ///  пройти по той же зоне(если по карте (даже неактивной для Vehicle) был проход он отображается 
    ///  в протоколе, поэтому при попытке пройти по этой карте Guard пишет нет прав)
    /// </summary>
    Task<bool> DeleteVehicle(Vehicle vehicle);

    Task<IEnumerable<Vehicle>> DeleteVehicles(IEnumerable<Vehicle> vehicles);

    Task<Vehicle> UpdateVehicle(Vehicle vehicle);

    Task<IEnumerable<Vehicle>> UpdateVehicles(IEnumerable<Vehicle> vehicles);

    Task<Vehicle> CreateVehicle(VehicleBase vehicle, Department dep, IEnumerable<AdmissionDocument>? allowDox = null);

    Task<IEnumerable<Vehicle>> CreateVehicles(IEnumerable<VehicleBase> vehicles);

    Task<IEnumerable<Vehicle>> GetAllVehicles();

    Task<Vehicle?> GetVehicleById(int vehicleId);

    /// <summary>
    /// Удаление всех пропусков автомобиля
    /// </summary>
    Task<IEnumerable<PassCard>> DeleteVehiclePasses(Vehicle vehicle, IEnumerable<PassCard> vehCards);

    #region маршрутизация  OnGuard 

    /// <summary>
    /// (Событийная маршрутизация)
    /// Получить правило доступа по определенным фильтрам.
    /// null для выбора всех.
    /// </summary>
    Task<bool> GetVehiclesAccessrules(Vehicle vehicle);

    /// <summary>
    /// Метод создания правил допуска всем транспортным средствам (в том числе гостевым) для работы (ТО, ЭКГ,ТН1, ТН2, ТН3 и так далее) по умолчанию на сутки
    /// далее сутки метод/способ продления, сколько метод/способ продления осуществляется продлений (например 1 месяц=30 продлений если ежесуточно)
    /// условия: после создания новой группы, всем машинам необходимо создавать правила допуска на эту группу(видимо связано с маршрутизацией)
    /// причины: transport SIGUR не поддерживает создания правил допуска без указания на то в системе принадлежность площадок(подчиненные группы, дерево групп, с признаками групп)  
    /// </summary>
    Task<bool> AssignVehiclesAccessrules(IEnumerable<Vehicle> vehicles);

    Task<bool> DeleteVehiclesAccessrules(IEnumerable<Vehicle> vehicles);

    Task<bool> GetVehiclesAccesspoints(IEnumerable<Vehicle> vehicle);

    Task<bool> CreateVehiclesAccesspoints(IEnumerable<Vehicle> vehicles);

    Task<bool> DeleteVehiclesAccesspoints(IEnumerable<Vehicle> vehicles);

    #endregion маршрутизация SIGUR
}
