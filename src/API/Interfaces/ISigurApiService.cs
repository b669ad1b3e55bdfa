using Syberia.Integration.Sigur.API.DTO.Base;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Models.Bases;
using Syberia.Integration.Sigur.Application.Filters;
using Syberia.Integration.Sigur.Application.Interfaces;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.API.Interfaces;

public interface ISigurApiService
{
    /// <summary>
    /// Гетаем кол-во департаментов из сигура
    /// </summary>
    Task<int> GetDepartmentsCount();

    /// <summary>
    /// Гетаем кол-во сотрудников из сигура
    /// </summary>
    Task<int> GetEmployeesCount();

    /// <summary>
    /// Получает коллекцию документов под пакетную выгрузку
    /// </summary>
    Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetAllAdmissionDocumentsPaging(int offset, int limit);

    /// <summary>
    /// Получает коллекцию департаментов под пакетную выгзрузку
    /// </summary>
    Task<IReadOnlyCollection<DepartmentDTO>> GetAllDepartmentsPaging(int offset, int limit);

    /// <summary>
    /// Получает коллекцию сотрудников под пакетную выгрузку
    /// </summary>
    Task<IReadOnlyCollection<EmployeeDTO>> GetAllEmployeesPaging(int offset, int limit);

    /// <summary>
    /// Найти сотрудника по табельному номеру
    /// </summary>
    Task<IReadOnlyCollection<EmployeeDTO>> GetEmployeeByTabNumber(string tabNumber);

    /// <summary>
    /// Получение документов для сотрудников
    /// </summary>
    Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetEmployeesAdmissionDocuments();

    /// <summary>
    /// Получение документов для посетителей
    /// </summary>
    Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetVisitorsAdmissionDocuments();

    /// <summary>
    /// Получение документов для автомобилей
    /// </summary>
    Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetVehiclesAdmissionDocuments();

    /// <summary>
    /// Получение документов пользователя
    /// </summary>
    Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetEmployeeAdmissionDocuments(EmployeeDTO employee);

    /// <summary>
    /// Получение документов автомобиля
    /// </summary>
    Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetVehicleAdmissionDocuments(VehicleDTO vehicle);

    /// <summary>
    /// Обновление документов для сотрудника
    /// </summary>
    Task UpdateEmployeeAdmissionDocument(EmployeeDTO employeeDto, IReadOnlyCollection<AdmissionDocumentPatternDTO> admissionDocumentsDto);

    /// <summary>
    /// Обновление документа для автомобиля
    /// </summary>
    /// <param name="vehicle">Автомобиль</param>
    /// <param name="admissionDocumentsDto">Список документов</param>
    Task UpdateVehicleAdmissionDocument(VehicleDTO vehicle, IReadOnlyCollection<AdmissionDocumentPatternDTO> admissionDocumentsDto);

    /// <summary>
    /// Удаление документа для допругска
    /// </summary>
    /// <param name="admissionDocumentPatternDto">Документ для удаления</param>
    Task<AdmissionDocumentPatternDTO> DeleteAdmissionDocument(AdmissionDocumentPatternDTO admissionDocumentPatternDto);

    /// <summary>
    /// Создать DocumentPattern
    /// </summary>
    /// <param name="admissionDocumentPatternDto">DocumentPatternDto</param>
    Task<AdmissionDocumentPatternDTO> CreateAdmissionDocument(AdmissionDocumentPatternDTO admissionDocumentPatternDto);

    /// <summary>
    /// Получить все DocumntsPatterns
    /// </summary>
    /// <returns>IEnumerable DocumentPattern</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetAllAdmissionDocuments();

    /// <summary>
    /// Получить DocumentPatterns по фильтру
    /// </summary>
    /// <param name="filter">Фильтр</param>
    /// <returns>IEnumerable DocumentPattern</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetAdmissionDocumentFilter(SigurQueryFilterAdmisGet filter);

    /// <summary>
    /// Обновить DocumentPattern
    /// </summary>
    /// <param name="admissionDocumentPatternDto">DocumentPatternDto</param>
    Task<AdmissionDocumentPatternDTO> UpdateAdmissionDocument(AdmissionDocumentPatternDTO admissionDocumentPatternDto);

    /// <summary>
    /// Получить доступы для автомобиля
    /// </summary>
    /// <param name="vehicleDto">ДТО автомобиля</param>
    /// <returns>ПассКарты</returns>
    Task<IEnumerable<PassCardDTO>> GetPassCardDtOsByVehicle(VehicleDTO vehicleDto);

    /// <summary>
    /// Получение ТОЧЕК для объекта
    /// </summary>
    /// <param name="accessRuleId">ИД объекта доступа</param>
    Task<IEnumerable<AccessPointRuleBindingDto>> GetAccessPointsByAccessRuleId(int accessRuleId);

    #region Employees

    Task<EmployeeDTO> CreateEmployee(EmployeeDTOBase employee, IEnumerable<AdmissionDocumentDTO> allowDocumentsDto = null);

    /// <summary>
    /// Get employee by id from sigur service
    /// </summary>
    Task<EmployeeDTO> GetEmployeeById(int Id);

    /// <summary>
    /// Get employee list by full name
    /// </summary>
    Task<IReadOnlyCollection<EmployeeDTO>> GetEmployeeByName(string name);

    /// <summary>
    /// Get employee by codeKey from sigur service
    /// </summary>
    Task<EmployeeDTO> GetEmployeeByCodeKey(string codeKey);

    Task<IReadOnlyCollection<EmployeeDTO>> GetAllEmployees();

    Task<bool> BlockEmployee(EmployeeDTO employee);

    Task<bool> UnBlockEmployee(EmployeeDTO employee);

    Task<EmployeeDTO> UpdateEmployee(EmployeeDTO employee);

    Task<bool> DeleteEmployee(EmployeeDTO employee);

    #region Filter

    Task<IEnumerable<EmployeeDTO>> GetFilteredEmployees(IEmployeeFilter filter);

    #endregion Filter

    /// <summary>
    /// Get Position by name
    /// </summary>
    Task<IEnumerable<PositionDto>> GetPositionsByName(PositionDTOBase position);

    /// <summary>
    /// Add Position to site
    /// </summary>
    Task<PositionDto> AddPosition(PositionDTOBase position);

    /// <summary>
    /// Update position
    /// </summary>
    Task<PositionDto> UpdatePosition(PositionDto position);

    /// <summary>
    /// Get All positions
    /// </summary>
    Task<IEnumerable<PositionDto>> GetPositions();

    /// <summary>
    /// Create PositionDto list
    /// </summary>
    Task<IEnumerable<PositionDto>> CreateProfessions(IEnumerable<PositionDTOBase> positions);

    /// <summary>
    /// Delete PositionDto list
    /// </summary>
    Task<IEnumerable<PositionDto>> DeleteProfessions(IEnumerable<PositionDto> positionsToDeleteSigurDTOs);

    /// <summary>
    /// Deletes Position
    /// </summary>
    Task<bool> DeleteProfession(PositionDto positionToDelete);

    /// <summary>
    /// Get position by Id
    /// </summary>
    Task<PositionDto> GetPositionById(int Id);

    /// <summary>
    /// Update ProfessionsList
    /// </summary>
    Task<IEnumerable<PositionDto>> UpdatePositions(IEnumerable<PositionDto> positions);

    #endregion Employees

    #region Vehicles

    /// <summary>
    /// Создаем гетаем автомобиль
    /// </summary>
    /// <param name="vehicle">Автомобиль</param>
    /// <param name="department">Департамент</param>
    /// <param name="admissionDocumentsDtos">Допуски</param>
    Task<VehicleDTO> CreateVehicle(VehicleDTOBase vehicle, DepartmentDTO department,
        IEnumerable<AdmissionDocumentDTO> admissionDocumentsDtos = null);

    /// <summary>
    /// Создаем несколько автомобилей
    /// </summary>
    /// <param name="vehicles">Автомобиля</param>
    Task<IEnumerable<VehicleDTO>> CreateVehicles(IEnumerable<VehicleDTOBase> vehicles);

    /// <summary>
    /// Получаем авто по Id
    /// </summary>
    Task<VehicleDTO> GetVehicleById(int id);

    /// <summary>
    /// Получаем список включ доп данных без таковых.
    /// </summary>
    Task<IEnumerable<VehicleDTO>> GetAllVehicles();

    /// <summary>
    /// Получить автомобили по страницам
    /// </summary>
    Task<IReadOnlyCollection<VehicleDTO>> GetAllVehiclesPaging(int offset, int limit);

    /// <summary>
    /// Удаляем автомобиль
    /// </summary>
    Task<bool> DeleteVehicle(VehicleDTO vehicle);

    /// <summary>
    /// Удаляем автомобили если таковые имеются
    /// </summary>
    Task<IEnumerable<VehicleDTO>> DeleteVehicles(IEnumerable<VehicleDTO> vehicles);

    /// <summary>
    /// Updates Vehicle
    /// </summary>
    Task<VehicleDTO> UpdateVehicle(VehicleDTO vehicleDto);

    /// <summary>
    /// Удаление карты
    /// </summary>
    Task<IEnumerable<PassCardDTO>> DeleteVehiclePasses(IEnumerable<PassCardDTO> vehiclePassesDto);

    #endregion

    #region Daprtments

    /// <summary>
    /// Получаем департамент по ид
    /// </summary>
    Task<DepartmentDTO> GetDepartmentById(int id);

    /// <summary>
    /// Получаем все департаменты
    /// </summary>
    Task<IEnumerable<DepartmentDTO>> GetAllDepartments();

    /// <summary>
    /// Получаем департаменты по имени
    /// </summary>
    Task<IEnumerable<DepartmentDTO>> GetDepartmentsOrNullByName(string predicate);

    /// <summary>
    /// Добавить департамент
    /// </summary>
    /// <param name="department">Департамент</param>
    Task<DepartmentDTO> AddDepartment(DepartmentDTOBase department);

    /// <summary>
    /// Deletes Departament by ID
    /// </summary>
    Task<bool> DeleteDepartamentById(int id);

    /// <summary>
    /// Updates Department
    /// </summary>
    Task<DepartmentDTO> UpdateDepartment(DepartmentDTO department);

    /// <summary>
    /// Create an array of Departments
    /// </summary>
    Task<IEnumerable<DepartmentDTO>> CreateDepartments(IEnumerable<DepartmentDTO> departamentList);

    /// <summary>
    /// Updates an array of Departments
    /// </summary>
    Task<IEnumerable<DepartmentDTO>> UpdateDepartaments(IEnumerable<DepartmentDTO> departamentList);

    /// <summary>
    /// Deletes an array of department
    /// </summary>
    Task<IEnumerable<DepartmentDTO>> DeleteDepartments(IEnumerable<DepartmentDTO> departamentList);

    #region Filter

    /// <summary>
    /// Get departments count by filter
    /// </summary>
    Task<int> GetDepartmentCountByFilters(string? name = null, bool isRecursive = false, int? parentId = default, int[]? ids = null);

    /// <summary>
    /// Get departments count by filter
    /// </summary>
    Task<int> GetDepartmentCountByFilters(DepartmentsCountFilter filter);

    Task<IEnumerable<DepartmentDTO>> GetFilteredDepartmentsByFilters(DepartmentsFilter filter);

    #endregion Filter

    #endregion Daprtments

    #region AccessRules

    /// <summary>
    /// Получить правила доступа по Id
    /// </summary>
    Task<AccessRuleDTO> GetAccessRuleById(int id);

    /// <summary>
    /// Получить все правила доступа
    /// </summary>
    Task<IEnumerable<AccessRuleDTO>> GetAllAccessRules();

    /// <summary>
    /// Создаём правило доступа
    /// </summary>
    Task<AccessRuleDTO> CreateAccessRule(AccessRuleBaseDTO accessRule);

    /// <summary>
    /// Удаляем правило доступа
    /// </summary>
    Task<bool> DeleteAccessRule(int accessRuleId);

    /// <summary>
    /// Возвращает правила доступа для сотрудника по ID
    /// </summary>
    Task<IEnumerable<AccessRuleDTO>> GetAccessRulesForEmployeeId(int employeeId);

    /// <summary>
    /// Возвращает правила доступа для автомобиля по ID
    /// </summary>
    Task<IEnumerable<AccessRuleDTO>> GetAccessRulesForVehicleId(int employeeId);

    /// <summary>
    /// Обновляет правило доступа
    /// </summary>
    Task<AccessRuleDTO> UpdateAccessRule(AccessRuleDTO accessRule);

    /// <summary>
    /// Для указанного объекта доступа возвращает коллекцию сотрудников
    /// </summary>
    /// <param name="ruleId">Идентификатор объекта доступа</param>
    /// <returns>Коллекция сущностей сотрудников для объекта доступа</returns>
    Task<IEnumerable<EmployeeDTO>> GetEmployeesByAccessRuleId(int ruleId);

    /// <summary>
    ///  Для указанного объекта доступа возвращает коллекцию автомобилей
    /// </summary>
    /// <param name="ruleId">Идентификатор объекта доступа</param>
    ///  <returns>Коллекция сущностей автомобилей для объекта доступа</returns>
    Task<IEnumerable<VehicleDTO>> GetVehiclesByAccessRuleId(int ruleId);

    /// <summary>
    /// Отписывает сотрудника(-ов) от одного или нескольких объектов доступа
    /// </summary>
    /// <param name="employeeIds">Коллекция идентификаторов сотрудников</param>
    /// <param name="accessRuleIds">Коллекция идентификаторов объектов доступа</param>
    Task UnsignAccessRulesByEmployeeIds(int[] employeeIds, int[] accessRuleIds);

    /// <summary>
    /// Отписывает автомобиля(-ов) от одного или нескольких объектов доступа
    /// </summary>
    /// <param name="vehilcesIds">Коллекция идентификаторов автомобилей</param>
    /// <param name="accessRuleIds">Коллекция идентификаторов объектов доступа</param>
    Task UnsignAccessRuleFromVehicles(int[] vehilcesIds, int[] accessRuleIds);

    /// <summary>
    /// Подписывает сотрудника(-ов) к одному или нескольким объектам доступа
    /// </summary>
    /// <param name="employeeIds">Коллекция идентификаторов сотрудников</param>
    /// <param name="accessRuleIds">Коллекция идентификаторов объектов доступа</param>
    Task SignAccessRulesByEmployeeIds(int[] employeeIds, int[] accessRuleIds);

    /// <summary>
    /// Подписывает автомобиля(-ей) к одному или нескольким объектам доступа
    /// </summary>
    /// <param name="vehilcesIds">Коллекция идентификаторов автомобилей</param>
    /// <param name="accessRuleIds">Коллекция идентификаторов объектов доступа</param>
    Task SignAccessRulesByVehiclesIds(int[] vehilcesIds, int[] accessRuleIds);

    #endregion

    /// <summary>
    /// Получение точек доступа
    /// </summary>
    /// <returns>Коллекция точек доступа</returns>
    Task<IEnumerable<AccessPointDTO>> GetAccessPoints();

    /// <summary>
    /// Получение точки доступа по Id
    /// </summary>
    /// <param name="id">Идентификатор</param>
    Task<AccessPointDTO> GetAccessPointById(int id);

    /// <summary>
    /// Получение иерархии папок точек доступа
    /// </summary>
    /// <returns>Коллекция точек доступа</returns>
    Task<IEnumerable<AccessPointDTO>> GetHierarchyAccessPointsFolders();

    /// <summary>
    /// Получение точек доступа для автомобиля
    /// </summary>
    Task<IEnumerable<AccessPointDTO>> GetAccessPointsByVehicleId(int vehicleId);

    /// <summary>
    /// Получение точек доступа для сотрудника
    /// </summary>
    Task<IEnumerable<AccessPointDTO>> GetAccessPointsByEmployeeId(int employeeId);

    /// <summary>
    /// Удаление точек доступа для сотрудника
    /// </summary>
    Task DeleteAccessPointsByEmployeeId(int employeeId, int[] accessPointsIds);

    /// <summary>
    /// Удаление точек доступа для автомобиля
    /// </summary>
    Task DeleteAccessPointsByVehicleId(int vehicleId, int[] accessPointsIds);

    /// <summary>
    /// Создание привязок для сотрудника
    /// </summary>
    Task CreateBindingsForEmployee(int employeeId, int[] accessPointsIds);

    /// <summary>
    /// Создание привязок для автомобиля
    /// </summary>
    /// <param name="accessPointsIds">Идентификаторы точек для ассоциации</param>
    Task CreateBindingsForVehicle(int vehicleId, int[] accessPointsIds);

    /// <summary>
    /// Для указанного объекта доступа назначает указанные точки доступа
    /// </summary>
    /// <param name="accessRuleIds">Идентификаторы объектов доступа, к которым необходимо добавить точки доступа</param>
    /// <param name="accessPointIds">
    /// Идентификаторы точек доступа, которые требуется добавить к одному или к нескольким объектам доступа
    /// </param>
    /// <returns> Коллекция сущностей TAccessPoint с назначенными id-ями объектов доступа </returns>
    Task<IEnumerable<AccessPointDTO>> AssignAccessPointToAccessRuleIds(int[] accessRuleIds, int[] accessPointIds);

    /// <summary>
    /// Для указанного объекта доступа отменяет назначения указанных точек доступа
    /// </summary>
    /// <param name="accessRuleIds">Идентификаторы объектов доступа, с которых необходимо убрать точки доступа</param>
    /// <param name="accessPointIds">
    /// Идентификаторы точек доступа, которые требуется убрать с одного или с нескольких объектов доступа
    /// </param>
    /// <returns> Коллекция сущностей TAccessPoint с удалёнными id-ями объектов доступа </returns>
    Task<IEnumerable<AccessPointDTO>> UnAssignAccessPointToAccessRuleIds(int[] accessRuleIds, int[] accessPointIds);

    Task<IEnumerable<AccessPointRuleBindingDto>> GetAccessPointAccessRuleRelationsDto();

    #region PassCard

    /// <summary>
    /// Получить все пропуска
    /// </summary>
    Task<IEnumerable<PassCardDTO>> GetAllPassCard();

    /// <summary>
    /// Получить все пропуска
    /// </summary>
    Task<IEnumerable<PassCardDTO>> GetAllPassCardsPaging(int offset, int limit);

    /// <summary>
    /// Get PassCard by ID
    /// </summary>
    /// <param name="id">PassCard ID</param>
    Task<PassCardDTO> GetPassCardById(int id);

    /// <summary>
    /// Create PassCard
    /// </summary>
    Task<PassCardDTO> CreatePassCard(PassCardDTOBase pass);

    /// <summary>
    /// Привязать карты к автомобилям
    /// </summary>
    /// <param name="passes">карты для привязки</param>
    Task AssociationCardsByVehicles(IEnumerable<PassCardDTO> passes);

    /// <summary>
    /// Привязать карты к сотрудникам
    /// </summary>
    /// <param name="passes">карты для привязки</param>
    Task AssociationCardsByEmployee(IEnumerable<PassCardDTO> passes);

    /// <summary>
    /// Обновить срок действия пропуска
    /// </summary>
    /// <param name="passes">новые параметры для времени действия пропусков</param>
    Task UpdateTime(IEnumerable<PassCardDTO> passes);

    /// <summary>
    /// Получить доступы для человека
    /// </summary>
    /// <param name="employee">ДТО человека</param>
    /// <returns>ПассКарты</returns>
    Task<IEnumerable<PassCardDTO>> GetPassCardDtOsByEmployee(EmployeeDTO employee);

    Task<IEnumerable<PassCardDTO>> DelelePassCardsByEmployee(IEnumerable<PassCardDTO> empPassCards);

    /// <summary>
    /// Обновление карты
    /// </summary>
    Task<PassCardDTO> UpdatePassCard(PassCardDTO passCard);

    /// <summary>
    /// Удаление карты
    /// </summary>
    Task<bool> DeletePassCard(PassCardDTO passCard);

    #endregion

    #region CodedKey Integration

    /// <summary>
    /// Получение карты Sigur
    /// </summary>
    /// <param name="codeKey">строковый код карты</param>
    /// <returns>Карта Sigur</returns>
    Task<IEnumerable<PassCardDTO>> TryGetPassCardDtOsByCodeKey(string codeKey);

    #endregion
}
