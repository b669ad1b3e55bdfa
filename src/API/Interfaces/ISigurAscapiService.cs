using Syberia.Integration.Sigur.API.DTO;
using Syberia.Integration.Sigur.API.DTO.Base;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Models.Bases;
using Syberia.Integration.Sigur.Application.Interfaces;

namespace Syberia.Integration.Sigur.API.Interfaces
{
    /// <summary>
    /// Centralized way to managing people, departaments, vehicles and access rules.
    /// Responsible only for API communication.
    /// </summary>
    public interface ISigurAscapiService
    {
        /// <summary>
        /// Create an employee.
        /// </summary>
        /// <param name="employee">The employee to create.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the created employee as an <see cref="EmployeeDTO"/>.</returns>
        Task<EmployeeDTO> CreateEmployee(EmployeeDTOBase employee);

        /// <summary>
        /// Retrieve an employee by their ID.
        /// </summary>
        /// <param name="Id">The ID of the employee.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the retrieved employee as an <see cref="EmployeeDTO"/>.</returns>
        Task<EmployeeDTO> GetEmployeeById(int Id);

        /// <summary>
        /// Retrieve an employee by their name.
        /// </summary>
        /// <param name="name">The name of the employee.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the retrieved employee as an <see cref="EmployeeDTO"/>.</returns>
        Task<EmployeeDTO> GetEmployeeByName(string name);

        /// <summary>
        /// Retrieve an employee by a code key.
        /// </summary>
        /// <param name="codeKey">The code key of the employee.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the retrieved employee as an <see cref="EmployeeDTO"/>.</returns>
        Task<EmployeeDTO> GetEmployeeByCodeKey(string codeKey);

        /// <summary>
        /// Retrieve all employees.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains a collection of <see cref="EmployeeDTO"/> representing all retrieved employees.</returns>
        Task<IEnumerable<EmployeeDTO>> GetAllEmployees();

        /// <summary>
        /// Block an employee.
        /// </summary>
        /// <param name="employee">The employee to block.</param>
        /// <returns>A task that represents the asynchronous operation. The task result indicates whether the operation was successful.</returns>
        Task<bool> BlockEmployee(EmployeeDTO employee);

        /// <summary>
        /// Unblock an employee.
        /// </summary>
        /// <param name="employee">The employee to unblock.</param>
        /// <returns>A task that represents the asynchronous operation. The task result indicates whether the operation was successful.</returns>
        Task<bool> UnBlockEmployee(EmployeeDTO employee);

        /// <summary>
        /// Update an existing employee.
        /// </summary>
        /// <param name="employee">The employee to update.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the updated employee as an <see cref="EmployeeDTO"/>.</returns>
        Task<EmployeeDTO> UpdateEmployee(EmployeeDTO employee);

        /// <summary>
        /// Delete an existing employee.
        /// </summary>
        /// <param name="employee">The employee to delete.</param>
        /// <returns>A task that represents the asynchronous operation. The task result indicates whether the operation was successful.</returns>
        Task<bool> DeleteEmployee(EmployeeDTO employee);

        /// <summary>
        /// Retrieve employees based on a provided filter.
        /// </summary>
        /// <param name="filter">The filter to apply when retrieving employees.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a collection of <see cref="EmployeeDTO"/> that match the provided filter.</returns>
        Task<IEnumerable<EmployeeDTO>> GetFilteredEmployees(IEmployeeFilter filter);

        /// <summary>
        /// Retrieve positions based on the provided filter criteria.
        /// </summary>
        /// <param name="position">The position information to filter the positions.</param>
        /// <returns>A collection of PositionDTO objects that match the filter criteria.</returns>
        Task<IEnumerable<PositionDto>> GetPositionsByName(PositionDTOBase position);

        /// <summary>
        /// Add a new position.
        /// </summary>
        /// <param name="position">The position to be added.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the added position as a <see cref="PositionDto"/>.</returns>
        Task<PositionDto> AddPosition(PositionDTOBase position);

        /// <summary>
        /// Update an existing position.
        /// </summary>
        /// <param name="position">The position to be updated.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the updated position as a <see cref="PositionDto"/>.</returns>
        Task<PositionDto> UpdatePosition(PositionDto position);

        /// <summary>
        /// Get a list of positions.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains a list of positions as a <see cref="IEnumerable<PositionDto>"/>.</returns>
        Task<IEnumerable<PositionDto>> GetPositions();

        /// <summary>
        /// Create multiple positions.
        /// </summary>
        /// <param name="positions">The positions to be created.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the created positions as an enumerable collection of <see cref="PositionDto"/>.</returns>
        Task<IEnumerable<PositionDto>> CreateProfessions(IEnumerable<PositionDTOBase> positions);


        /// <summary>
        /// Delete multiple positions.
        /// </summary>
        /// <param name="positionsToDeleteSigurDTOs">The positions to be deleted.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a collection of <see cref="PositionDto"/>.</returns>
        Task<IEnumerable<PositionDto>> DeleteProfessions(IEnumerable<PositionDto> positionsToDeleteSigurDTOs);

        /// <summary>
        /// Delete a single profession.
        /// </summary>
        /// <param name="positionToDelete">The profession to be deleted.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a boolean value indicating whether the deletion was successful.</returns>
        Task<bool> DeleteProfession(PositionDto positionToDelete);


        /// <summary>
        /// Retrieves a position by its identifier.
        /// </summary>
        /// <param name="Id">The identifier of the position.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a <see cref="PositionDto"/> object representing the position.</returns>
        Task<PositionDto> GetPositionById(int Id);


        /// <summary>
        /// Updates multiple positions.
        /// </summary>
        /// <param name="positions">The positions to be updated.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains an enumerable collection of updated positions.</returns>
        Task<IEnumerable<PositionDto>> UpdatePositions(IEnumerable<PositionDto> positions);

        /// <summary>
        /// Create a vehicle asynchronously.
        /// </summary>
        /// <param name="vehicle">The vehicle to be created.</param>
        /// <param name="departament">The departament associated with the vehicle.</param>
        /// <returns>The created vehicle DTO.</returns>
        Task<VehicleDto> CreateVehicle(VehicleDTOBase vehicle, DepartamentDTO departament);

        /// <summary>
        /// Create multiple vehicles asynchronously.
        /// </summary>
        /// <param name="vehicles">The vehicles to be created.</param>
        /// <returns>An enumerable collection of created vehicle DTOs.</returns>
        Task<IEnumerable<VehicleDto>> CreateVehicles(IEnumerable<VehicleDTOBase> vehicles);

        /// <summary>
        /// Retrieves a vehicle by its identifier asynchronously.
        /// </summary>
        /// <param name="Id">The identifier of the vehicle to retrieve.</param>
        /// <returns>The retrieved vehicle DTO.</returns>
        Task<VehicleDto> GetVehicleById(int Id);

        /// <summary>
        /// Retrieves all vehicles asynchronously.
        /// </summary>
        /// <returns>An enumerable collection of all retrieved vehicle DTOs.</returns>
        Task<IEnumerable<VehicleDto>> GetAllVehicles();

        /// <summary>
        /// Deletes a vehicle asynchronously.
        /// </summary>
        /// <param name="vehicle">The vehicle to be deleted.</param>
        /// <returns>True if the vehicle was successfully deleted; otherwise, false.</returns>
        Task<bool> DeleteVehicle(VehicleDto vehicle);

        /// <summary>
        /// Deletes multiple vehicles asynchronously.
        /// </summary>
        /// <param name="vehicles">The vehicles to be deleted.</param>
        /// <returns>An enumerable collection of vehicle DTOs.</returns>
        Task<IEnumerable<VehicleDto>> DeleteVehicles(IEnumerable<VehicleDto> vehicles);

        /// <summary>
        /// Updates a vehicle asynchronously.
        /// </summary>
        /// <param name="vehicleDto">The vehicle DTO containing the updated information.</param>
        /// <returns>The updated vehicle asynchronously.</returns>
        Task<VehicleDto> UpdateVehicle(VehicleDto vehicleDto);

        /// <summary>
        /// Deletes multiple vehicle passes asynchronously.
        /// </summary>
        /// <param name="vehiclePassesDto">The collection of vehicle passes to be deleted.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task<IEnumerable<PassCardDTO>> DeleteVehiclePasses(IEnumerable<PassCardDTO> vehiclePassesDto);

        /// <summary>
        /// Retrieves department details by its ID.
        /// </summary>
        /// <param name="id">The ID of the department to retrieve.</param>
        /// <returns>A DepartamentDTO representing the department.</returns>
        Task<DepartamentDTO> GetDepartamentById(int id);

        /// <summary>
        /// Retrieves all departments.
        /// </summary>
        /// <returns>An enumerable collection of DepartamentDTO representing all departments.</returns>
        Task<IEnumerable<DepartamentDTO>> GetAllDepartaments();

        /// <summary>
        /// Retrieve departments or null by a given name.
        /// </summary>
        /// <param name="predicate">The name to search for.</param>
        /// <returns>An enumerable collection of departments that match the given name, or null if no departments are found.</returns>
        Task<IEnumerable<DepartamentDTO>> GetDepartamentsOrNullByName(string predicate);

        /// <summary>
        /// Adds a departament.
        /// </summary>
        /// <param name="departament">The departament to be added.</param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// The task result contains the added departament as a <see cref="DepartamentDTO"/>.
        /// </returns>
        Task<DepartamentDTO> AddDepartament(DepartamentDTO departament);

        /// <summary>
        /// Deletes a departament by its ID.
        /// </summary>
        /// <param name="id">The ID of the departament to be deleted.</param>
        /// <returns>True if the departament was successfully deleted, false otherwise.</returns>
        Task<bool> DeleteDepartamentById(int id);

        /// <summary>
        /// Updates a departament or returns null if the departament does not exist.
        /// </summary>
        /// <param name="departament">The departament to be updated.</param>
        /// <returns>
        /// A task representing the asynchronous operation. The task result contains the updated departament, or null if the departament does not exist.
        /// </returns>
        Task<DepartamentDTO> UpdateDepartamentOrNull(DepartamentDTO departament);

        /// <summary>
        /// Creates multiple departments or null if the input is null or empty.
        /// </summary>
        /// <param name="departamentList">The list of departments to create.</param>
        /// <returns>The created departments or null if the input is null or empty.</returns>
        Task<IEnumerable<DepartamentDTO>> CreateDepartamentsOrNull(IEnumerable<DepartamentDTO> departamentList);

        /// <summary>
        /// Updates multiple departments with optional null values.
        /// </summary>
        /// <param name="departamentList">The list of departments to be updated.</param>
        /// <returns>An enumerable collection of the updated departments, or an empty collection if the input is empty.</returns>
        Task<IEnumerable<DepartamentDTO>> UpdateDepartamentsOrNull(IEnumerable<DepartamentDTO> departamentList);

        /// <summary>
        /// Deletes a list of departments
        /// </summary>
        /// <param name="departamentList">The list of departments to be deleted.</param>
        /// <returns>A collection of deleted departments.</returns>
        Task<IEnumerable<DepartamentDTO>> DeleteDepartaments(IEnumerable<DepartamentDTO> departamentList);
        
        /// <summary>
        /// Gets the count of departments based on the provided filters.
        /// </summary>
        /// <param name="name">The name of the department.</param>
        /// <param name="isRecursive">Specifies whether to include subfolders in the count.</param>
        /// <param name="parentId">The ID of the parent department.</param>
        /// <param name="ids">List of IDs to filter by.</param>
        /// <returns>The count of departments that match the provided filters.</returns>
        Task<int> GetDepartmentCountByFilters(string? name = null, bool isRecursive = false, int? parentId = null, int[]? ids = null);

        /// <summary>
        /// Asynchronously retrieves the count of departments based on the provided filter.
        /// </summary>
        /// <param name="filter">The filter to apply.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the count of departments.</returns>
        Task<int> GetDepartmentCountByFilters(IDepartmentFilterDto filter);

        /// <summary>
        /// Retrieves a collection of filtered departments based on the specified filter.
        /// </summary>
        /// <param name="filter">The filter to apply when retrieving departments.</param>
        /// <returns>An asynchronous task that represents the operation for retrieving filtered departments.</returns>
        Task<IEnumerable<DepartamentDTO>> GetFilteredDepartmentsByFilters(IDepartmentFilterDto filter);

        /// <summary>
        /// Retrieves an access rule by its identifier.
        /// </summary>
        /// <param name="id">The identifier of the access rule to retrieve.</param>
        /// <returns>The access rule with the specified identifier, or null if not found.</returns>
        Task<AccessRuleDTO> GetAccessRuleById(int id);

        /// <summary>
        /// Retrieves all access rules.
        /// </summary>
        /// <returns>An enumerable collection of all access rules.</returns>
        Task<IEnumerable<AccessRuleDTO>> GetAllAccessRules();


        /// <summary>
        /// Creates an access rule.
        /// </summary>
        /// <param name="accessRule">The access rule to be created.</param>
        /// <returns>The created access rule.</returns>
        Task<AccessRuleDTO> CreateAccessRule(AccessRuleBaseDTO accessRule);

        /// <summary>
        /// Deletes an access rule.
        /// </summary>
        /// <param name="accessRuleId">The identifier of the access rule to delete.</param>
        /// <returns>True if the access rule is successfully deleted, otherwise False.</returns>
        Task<bool> DeleteAccessRule(int accessRuleId);

        /// <summary>
        /// Retrieves access rules for a specific employee.
        /// </summary>
        /// <param name="employeeId">The identifier of the employee.</param>
        /// <returns>A collection of AccessRuleDTO objects representing the access rules for the employee, or null if no access rules exist.</returns>
        Task<IEnumerable<AccessRuleDTO>> GetAccessRulesForEmployeeId(int employeeId);

        /// <summary>
        /// Retrieves access rules for a specific vehicle.
        /// </summary>
        /// <param name="employeeId">The identifier of the vehicle.</param>
        /// <returns>A collection of AccessRuleDTO objects representing the access rules for the vehicle, or null if no access rules exist.</returns>
        Task<IEnumerable<AccessRuleDTO>> GetAccessRulesForVehicleId(int employeeId);

        /// <summary>
        /// Updates an access rule.
        /// </summary>
        /// <param name="accessRule">The access rule to update.</param>
        /// <returns>The updated access rule.</returns>
        Task<AccessRuleDTO> UpdateAccessRule(AccessRuleDTO accessRule);

        /// <summary>
        /// Retrieves the employees associated with a specific access rule.
        /// </summary>
        /// <param name="ruleId">The ID of the access rule.</param>
        /// <returns>The collection of employees associated with the specified access rule.</returns>
        Task<IEnumerable<EmployeeDTO>> GetEmployeesByAccessRuleId(int ruleId);

        /// <summary>
        /// Retrieves all vehicles associated with a given access rule.
        /// </summary>
        /// <param name="ruleId">The ID of the access rule.</param>
        /// <returns>An enumerable collection of VehicleDto objects representing the vehicles associated with the access rule.</returns>
        Task<IEnumerable<VehicleDto>> GetVehiclesByAccessRuleId(int ruleId);

        /// <summary>
        /// Unsignes access rules by employee IDs.
        /// </summary>
        /// <param name="employeeIds">The array of employee IDs.</param>
        /// <param name="accessRuleIds">The array of access rule IDs.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task UnsignAccessRulesByEmployeeIds(int[] employeeIds, int[] accessRuleIds);

        /// <summary>
        /// Unsigns access rules from vehicles. (by access rule we delete those that is linked to the employee)
        /// </summary>
        /// <param name="vehilcesIds">The array of vehicle IDs.</param>
        /// <param name="accessRuleIds">The array of access rule IDs.</param>
        /// <returns>An asynchronous task representing the operation.</returns>
        Task UnsignAccessRuleFromVehicles(int[] vehilcesIds, int[] accessRuleIds);

        /// <summary>
        /// Signs access rules for employees. (by access rule we only make the employee has access)
        /// </summary>
        /// <param name="employeeIds">The employee IDs.</param>
        /// <param name="accessRuleIds">The access rule IDs.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task SignAccessRulesByEmployeeIds(int[] employeeIds, int[] accessRuleIds);

        /// <summary>
        /// Signs access rules by vehicles IDs. (by access rule we only make the employee has access)
        /// </summary>
        /// <param name="vehilcesIds">The array of vehicle IDs.</param>
        /// <param name="accessRuleIds">The array of access rule IDs.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task SignAccessRulesByVehiclesIds(int[] vehilcesIds, int[] accessRuleIds);

        /// <summary>
        /// Retrieves a collection of access points from the service.
        /// </summary>
        /// <returns>A collection of <see cref="AccessPointDTO"/> representing the access points.</returns>
        Task<IEnumerable<AccessPointDTO>> GetAccessPoints();

        /// <summary>
        /// Gets an access point by its ID.
        /// </summary>
        /// <param name="id">The ID of the access point.</param>
        /// <returns>The access point with the specified ID, or null if not found.</returns>
        Task<AccessPointDTO> GetAccessPointById(int id);

        /// <summary>
        /// Gets the hierarchy of access points folders.
        /// </summary>
        /// <returns>A collection of access points folders with their respective hierarchy.</returns>
        Task<IEnumerable<AccessPointDTO>> GetHierarchyAccessPointsFolders();


        /// <summary>
        /// Retrieves the access points associated with a specific vehicle.
        /// </summary>
        /// <param name="vehicleId">The ID of the vehicle.</param>
        /// <returns>An enumerable collection of AccessPointDTO objects representing the access points.</returns>
        Task<IEnumerable<AccessPointDTO>> GetAccessPointsByVehicleId(int vehicleId);

        /// <summary>
        /// Retrieves the access points associated with a specific employee.
        /// </summary>
        /// <param name="employeeId">The ID of the employee.</param>
        /// <returns>A collection of AccessPointDTO objects representing the access points.</returns>
        Task<IEnumerable<AccessPointDTO>> GetAccessPointsByEmployeeId(int employeeId);

        /// <summary>
        /// Deletes access points for a specific employee.
        /// </summary>
        /// <param name="employeeId">The ID of the employee.</param>
        /// <param name="accessPointsIds">The IDs of the access points to delete.</param>
        Task DeleteAccessPointsByEmployeeId(int employeeId, int[] accessPointsIds);

        /// <summary>
        /// Deletes access points for a specific vehicle.
        /// </summary>
        /// <param name="vehicleId">The ID of the vehicle.</param>
        /// <param name="accessPointsIds">The IDs of the access points to delete.</param>
        Task DeleteAccessPointsByVehicleId(int vehicleId, int[] accessPointsIds);

        /// <summary>
        /// Creates bindings for an employee and access points.
        /// </summary>
        /// <param name="employeeId">The ID of the employee.</param>
        /// <param name="accessPointsIds">The IDs of the access points to create bindings for.</param>
        Task CreateBindingsForEmployee(int employeeId, int[] accessPointsIds);

        /// <summary>
        /// Creates bindings for vehicle and access points.
        /// </summary>
        /// <param name="vehicleId">The ID of the vehicle.</param>
        /// <param name="accessPointsIds">The IDs of the access points to create bindings for.</param>
        Task CreateBindingsForVehicle(int vehicleId, int[] accessPointsIds);

        /// <summary>
        /// Assigns access points to access rules.
        /// </summary>
        /// <param name="accessRuleIds">An array of access rule IDs.</param>
        /// <param name="accessPointIds">An array of access point IDs.</param>
        /// <returns>A collection of access points that were assigned to the access rules.</returns>
        Task<IEnumerable<AccessPointDTO>> AssignAccessPointToAccessRuleIds(int[] accessRuleIds, int[] accessPointIds);

        /// <summary>
        /// Unassigns access points from access rules.
        /// </summary>
        /// <param name="accessRuleIds">An array of access rule IDs.</param>
        /// <param name="accessPointIds">An array of access point IDs.</param>
        /// <returns>A collection of access points that have been unassigned.</returns>
        Task<IEnumerable<AccessPointDTO>> UnAssignAccessPointToAccessRuleIds(int[] accessRuleIds, int[] accessPointIds);

        /// <summary>
        /// Get a list of all pass card.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result contains a list of pass card as a <see cref="IEnumerable<PassCardDTO>"/>.</returns>
        Task<IEnumerable<PassCardDTO>> GetAllPassCard();

        /// <summary>
        /// Retrieves a pass card by its ID.
        /// </summary>
        /// <param name="id">The ID of the pass card.</param>
        /// <returns>A task that represents the asynchronous operation. The task result is a <see cref="PassCardDTO"/> object representing the pass card with the specified ID.</returns>
        Task<PassCardDTO> GetPassCardById(int id);


        /// <summary>
        /// Creates a new pass card for the specified employee.
        /// </summary>
        /// <param name="pass">The pass card to create.</param>
        /// <returns>The created pass card.</returns>
        Task<PassCardDTO> CreatePassCard(PassCardDTOBase pass);

        /// <summary>
        /// Associates the given pass cards by vehicles asynchronously.
        /// </summary>
        /// <param name="passes">The collection of pass cards to associate.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task AssociationCardsByVehicles(IEnumerable<PassCardDTO> passes);

        /// <summary>
        /// Associates cards by employee asynchronously.
        /// </summary>
        /// <param name="passes">The collection of pass cards to associate.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task AssociationCardsByEmployee(IEnumerable<PassCardDTO> passes);

        /// <summary>
        /// Updates the time asynchronously.
        /// </summary>
        /// <param name="passes">The collection of pass card DTOs.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task UpdateTime(IEnumerable<PassCardDTO> passes);

        /// <summary>
        /// Retrieves a collection of PassCardDTOs associated with the given employee.
        /// </summary>
        /// <param name="employee">The employee to retrieve the PassCards for.</param>
        /// <returns>A collection of PassCardDTOs associated with the given employee.</returns>
        Task<IEnumerable<PassCardDTO>> GetPassCardDtOsByEmployee(EmployeeDTO employee);

        /// <summary>
        /// Detels the specified pass cards by employee.
        /// </summary>
        /// <param name="empPassCards">The collection of pass cards to detele.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task<IEnumerable<PassCardDTO>> DetelePassCardsByEmployee(IEnumerable<PassCardDTO> empPassCards);

        /// <summary>
        /// Asynchronously updates a pass card.
        /// </summary>
        /// <param name="passCard">The pass card to update.</param>
        /// <returns>Returns the updated pass card DTO.</returns>
        Task<PassCardDTO> UpdatePassCard(PassCardDTO passCard);

        /// <summary>
        /// Deletes a pass card.
        /// </summary>
        /// <param name="passCard">
        /// The pass card to delete.
        /// </param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// The task result contains a boolean value indicating whether the pass card was deleted successfully.
        /// </returns>
        Task<bool> DeletePassCard(PassCardDTO passCard);

        /// <summary>
        /// Retrieves pass card information based on a given code key.
        /// </summary>
        /// <param name="codekey">The code key associated with the pass card information.</param>
        /// <returns>Pass cards or null from the service.</returns>
        Task<IEnumerable<PassCardDTO>> TryGetPassCardDTOsByCodeKey(string codekey);



    }
}
