/*
 * Acts as the domain-facing service for departments. Each public method checks or filters its
 * input, builds DepartamentDTO records, calls ISigurApiService, and turns the API results back
 * into Department objects. Conversions go either through an AutoMapper instance built in the
 * constructor from DefaultMapperConfiguration or through inline object initializers. Invalid input
 * and empty results are generally reported by logging and returning null or false instead of
 * throwing. Only GetDepartmentId and GetAllDepartments catch exceptions from the API. The service
 * keeps no mutable state beyond its three fields, which are set once in the constructor.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.DTO;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Mappers;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace Syberia.Integration.Sigur.Application.Services
{
    internal sealed class DepartamentService : IDepartmentService
    {
        /// <summary>
        /// Injected as ILogger&lt;SigurIntegrationService&gt;, so entries written by this service
        /// are logged under that type's category name.
        /// </summary>
        private readonly ILogger _logger;
        private readonly ISigurApiService _api;
        /// <summary>
        /// Created here rather than injected, so every _mapper.Map call relies on whatever maps
        /// DefaultMapperConfiguration registers.
        /// </summary>
        private readonly IMapper _mapper;

        public async Task<IEnumerable<Department>?> CreateDepartaments(IEnumerable<DepartmentBase> departaments)
        {
            // Невалидные входные данные:
            if (departaments == null || !departaments.Any())
            {
                _logger.LogWarning("The received list for updating department information is an empty list from intergation layer.");
                return null;
            }


            // Only entries with a non-blank Name become DTOs; for example, three inputs where one
            // has Name "  " produce two DTOs. Id is not set on these DTOs.
            var predictDeps = departaments.Where(d => !string.IsNullOrWhiteSpace(d.Name))
                .Select(dep => new DepartamentDTO
                {
                    Name = dep.Name,
                    Description = dep.Description,
                    ParentId = dep.ParentId,
                    HasChildren = dep.HasChildren,
                }).ToList();

            // Невалидные выходные данные:
            if (!predictDeps.Any())
            {
                _logger.LogWarning("There is no valid data for the created departments.");
                return null;
            }


            _logger.LogInformation(
                "Start creating new department(s) in integration level (IL)");

            var createdDeps = await _api
                .CreateDepartamentsOrNull(predictDeps);

            // A null or empty API result is returned as null without any log entry.
            if (createdDeps == null || !createdDeps.Any())
            {
                return null;
            }

            var domainParents = _mapper.Map<IEnumerable<Department>>(createdDeps);
            // The second count is the original input size, including entries dropped by the name
            // filter, so three inputs with one blank name and two created records log 2 out of 3.
            _logger.LogDebug(
                "Created '{createdDepCounts}' new departments out of '{queryDepCounts}' requested.",
                domainParents.Count(), departaments.Count());

            return domainParents;
        }
        public async Task<bool> DeleteDepartment(Department departament)
        {
            // A null or negative SigurId is rejected, while 0 passes and is sent to the API; the
            // int cast below is reached only after the null case is excluded.
            if (departament.SigurId == null || departament.SigurId < 0)
            {
                _logger.LogWarning("The index must be a positive number.");
                return false;
            }
            return await _api.DeleteDepartamentById((int)departament.SigurId);
        }
        public async Task<bool> DeleteDepartmentById(int id)
        {
            // Only negative ids are rejected, so 0 is still forwarded to DeleteDepartamentById.
            if (id < 0)
            {
                _logger.LogWarning("The index must be a positive number.");
                return false;
            }
            return await _api.DeleteDepartamentById(id);
        }
        public async Task<IEnumerable<Department>?> DeleteDepartments(IEnumerable<Department> departments)
        {
            if (departments == null || !departments.Any())
            {
                _logger.LogWarning("The received list for updating department information is an empty list from intergation layer.");
                return null;
            }

            // This filter requires SigurId greater than 0, so a department with SigurId 0 or null
            // is skipped here even though DeleteDepartment accepts 0. If every input is skipped,
            // the method returns null without calling the API.
            var predictDeps = departments.Where(d => d.SigurId != null && d.SigurId > 0)
                 .Select(dep => new DepartamentDTO
                 {
                     Id = dep.SigurId,
                     Name = dep.Name,
                     Description = dep.Description,
                     ParentId = dep.ParentId,
                     HasChildren = dep.HasChildren,
                 })
                 .ToList();

            if (!predictDeps.Any())
            {
                _logger.LogWarning("There is no valid data for the delete departments.");
                return null;
            }

            var deletedCollection = await _api.DeleteDepartaments(predictDeps);
            if (deletedCollection != null && deletedCollection.Count() > 0)
            {
                // Each record the API returns is copied field by field into a new Department, with
                // the DTO Id going into SigurId. A null or empty API result gives null.
                return deletedCollection.Select(apiDep => new Department
                {
                    SigurId = apiDep.Id,
                    Name = apiDep.Name,
                    Description = apiDep.Description,
                    ParentId = apiDep.ParentId,
                    HasChildren = apiDep.HasChildren,
                }).ToList();
            }
            return null;
        }
        public async Task<Department?> GetDepartmentId(int departamentId)
        {
            try
            {
                // Negative ids return null without calling the API; 0 is allowed through.
                if (departamentId < 0)
                {
                    _logger.LogWarning("The index must be a positive number.");
                    return null;
                }

                _logger.LogInformation(
                    "Start getting department by target SigurID: '{Id}' from intergation layer.",
                    departamentId);

                // Any exception from this call or from the mapping below is caught at the end of
                // the method, logged with the id, and turned into null.
                var apiDepartament = await _api.GetDepartamentById(departamentId);
                if (apiDepartament == null)
                {
                    _logger.LogWarning(
                        "Department with ID '{SigurID}' was not found in intergaration layer.",
                        departamentId);
                    return null;
                }

                var departament = _mapper.Map<Department>(apiDepartament);
                if (departament == null)
                {
                    _logger.LogWarning(
                        "Department with ID'{SigurID}' was found in IL ASC, but we are have mapping error",
                        departamentId);
                    return null;
                }

                _logger.LogDebug(
                    "A department record with ID '{Id}' and name '{likeDepName}' was received from intergation layer.",
                    apiDepartament.Id,
                    apiDepartament.Name);

                return departament;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "An error occurred while retrieving the department record by ID '{Id}'.",
                    departamentId);
                return null;
            }
        }
        public async Task<IEnumerable<Department>?> GetAllDepartments()
        {
            _logger.LogInformation("Start getting all departments from intergation layer.");
            try
            {
                var departament = await _api.GetAllDepartaments();

                // A null response is only logged. Execution continues, and the null is still
                // passed to the mapper, so the method returns whatever the mapper produces for it.
                if (departament == null)
                {
                    _logger.LogWarning("Intergation layer returned empty response getting collection all departments");
                }

                var newDepartmentsCollection = _mapper.Map<IEnumerable<Department>>(departament);

                if (newDepartmentsCollection == null)
                {
                    _logger.LogWarning("Intergation layer returned empty response getting collection all departments");
                }

                // The logged count comes from the raw API collection, not from the mapped one, and
                // is null when the API returned null.
                _logger.LogInformation(
                    "From intergation layer received domain departments records count '{count}'.",
                     departament?.Count());

                return newDepartmentsCollection;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while retrieving all departments.");
                return null;
            }
        }
        public async Task<Department?> UpdateDepartment(Department departament)
        {
            // Rejects a null department or a SigurId that is null or negative; a SigurId of 0
            // passes.
            if (departament == null || departament.SigurId is null or < 0)
            {
                _logger.LogWarning("The index must be a positive number.");
                return null;
            }

            var apiDto = new DepartamentDTO
            {
                Id = departament!.SigurId,
                Name = departament!.Name,
                Description = departament.Description,
                ParentId = departament.ParentId,
                HasChildren = departament.HasChildren
            };

            // A null API result makes the method return null.
            var updatedDepartament = await _api.UpdateDepartamentOrNull(apiDto);
            if (updatedDepartament != null)
            {
                _logger.LogDebug(
                    "DepartmentBase '{name}' information updated successfully.",
                    updatedDepartament.Name);
            }
            else
            {
                return null;
            }

            // The returned Department is built from the input values, not from the API response.
            // The response is only checked for null and used for the log message.
            var department = new Department()
            {
                SigurId = departament.SigurId,
                Name = departament!.Name,
                Description = departament.Description,
                ParentId = departament.ParentId,
                HasChildren = departament.HasChildren
            };

            return department;
        }
        public async Task<IEnumerable<Department>?> UpdateDepartments(IEnumerable<Department> departments)
        {
            // Невалидные входные данные:
            if (departments == null || !departments.Any())
            {
                _logger.LogWarning("The received list for updating department information is an empty list from intergation layer.");
                return null;
            }

            // SigurId > 0 evaluates to false for a null SigurId, so null ids are dropped along
            // with 0 and negative ones. Distinct then removes duplicates according to Department's
            // equality.
            var validDepartaments = departments.Where(e => e is not null && e.SigurId > 0)
                .Distinct().ToList();

            // If every entry was filtered out, the mapped sequence is empty and the check below
            // returns null before any API call.
            var apiDepartments = _mapper.Map<IEnumerable<DepartamentDTO>>(validDepartaments);

            // Невалидные выходные данные:
            if (!apiDepartments.Any())
            {
                _logger.LogDebug("There is no valid data for the update departments.");
                return null;
            }

            var updatedDepartments = await _api.UpdateDepartamentsOrNull(apiDepartments);

            // The null-conditional comparison is false when the API returns null, so both null and
            // empty results fall through to return null.
            if (updatedDepartments?.Count() > 0)
            {
                var updateDepartments = _mapper.Map<IEnumerable<Department>>(updatedDepartments);

                // The query count is the unfiltered input size, so dropped or duplicate entries
                // show up as a gap between the two numbers.
                _logger.LogDebug(
                    "Updated department information '{updatedCount}' of '{queryCount}'",
                    updateDepartments?.Count(), departments.Count());

                return updateDepartments;
            }

            return null;
        }
        public async Task<IEnumerable<Department>> GetDepartmentsByName(string predicate)
        {
            // The predicate is passed to the API as given, with no null or blank check.
            var departments = await _api.GetDepartamentsOrNullByName(predicate);

            _logger.LogDebug("Received '{count}' units named '{name}'.",
               departments?.Count(), predicate);

            // Never returns null: a null API result becomes an empty list, and records with a
            // negative Id are left out.
            return departments?
                .Where(i => i.Id >= 0)
                .Select(dep =>
                    new Department()
                    {
                        SigurId = dep.Id,
                        Name = dep.Name,
                        ParentId = dep.ParentId,
                        HasChildren = dep.HasChildren,
                        Description = dep.Description
                    }
                ).ToList() ?? new List<Department>();
        }
        public async Task<Department?> AddDepartment(DepartmentBase departament)
        {
            // No validation happens here, so blank names or missing fields go to the API as given.
            // A null API result yields null.
            var dtoDepartment = new DepartamentDTO
            {
                Description = departament.Description,
                ParentId = departament.ParentId,
                HasChildren = departament.HasChildren,
                Name = departament.Name
            };

            var apiDepartament = await _api.AddDepartament(dtoDepartment);
            return apiDepartament != null ? new Department
            {
                SigurId = apiDepartament.Id,
                Name = apiDepartament.Name,
                HasChildren = apiDepartament.HasChildren,
                ParentId = apiDepartament.ParentId,
                Description = apiDepartament.Description,
            } : null;
        }
        public async Task<int> GetFilteredDepartmentsCount(IDepartmentFilterDto filter)
        {
            // Forwards the filter unchanged and returns the API's count directly.
            return await _api.GetDepartmentCountByFilters(filter);
        }
        public async Task<IEnumerable<Department>?> GetFilteredDepartaments(IDepartmentFilterDto filter)
        {
            var domainDepart = await _api.GetFilteredDepartmentsByFilters(filter);

            // Both an empty API result and an empty mapped result return null, so callers get null
            // rather than an empty sequence.
            if (domainDepart == null
                || !domainDepart.Any())
            {
                return null;
            }

            var departments = _mapper.Map<IEnumerable<Department>>(domainDepart);

            if (!departments.Any())
            {
                return null;
            }

            _logger.LogDebug(
                "Received value of number '{count}' departments by filters.",
                departments.Count());

            return departments;
        }

        public DepartamentService(ISigurApiService integrationApi, ILogger<SigurIntegrationService> logger)
        {
            // Each service instance builds its own mapper configuration and mapper.
            var mapperConfig = DefaultMapperConfiguration.Create();
            _mapper = mapperConfig.CreateMapper();

            _api = integrationApi;
            _logger = logger;
        }
    }
}
