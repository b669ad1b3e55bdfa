/*
 * Turns department requests into calls on the remote department API, with validation and logging
 * around each call. Each public method first checks or filters its input locally, often returning
 * an empty result or throwing before any remote call. It then hands a work delegate, an operation
 * description, a start-log callback and a success-log callback to a base-class helper. The work
 * delegate maps domain objects to DTOs with AutoMapper, calls the API, and maps the reply back.
 * The only state is the injected API, mapper, logger and masker, which persist across calls.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Models.Bases;
using Syberia.Integration.Sigur.Application.Filters;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

using Microsoft.Extensions.Logging;

using System.Diagnostics;

namespace Syberia.Integration.Sigur.Application.Services
{

    /// <summary>
    /// The primary-constructor arguments api, mapper and logger go to the base class and are used
    /// here through its Api, Mapper and Logger members. Only masker is kept locally.
    /// </summary>
    internal sealed class DepartmentService(
        ISigurApiService api,
        IMapper mapper,
        ILogger<DepartmentService> logger,
        ISensitiveDataMasker masker
    ) : SigurIntegrationServiceBase(api, mapper, logger),
        IDepartmentService
    {
        /// <summary>
        /// Used only in GetDepartmentById, to mask the department name before it is written to the
        /// log.
        /// </summary>
        private readonly ISensitiveDataMasker _masker = masker;

        /// <inheritdoc/>
        public async Task<IEnumerable<Department>> CreateDepartments(IEnumerable<DepartmentBase> departments)
        {
            // The null check must come before the LINQ filter, because Where would fail on a null
            // source anyway. This way the error names the parameter.
            ArgumentNullException.ThrowIfNull(departments);

            // Отфильтровываем подразделения с невалидными именами
            var validDepartments = departments.Where(d => !string.IsNullOrWhiteSpace(d.Name)).ToList();

            // When every name is null or whitespace, no remote call is made. For example, with
            // input names "A", "  " and null, only "A" survives, and the start log reports 1 of 3.
            if (validDepartments.Any())
            {
                return await ExecuteWithLoggingAndExceptionHandlingAsync(
                    async () =>
                    {
                        // Only the filtered list is mapped and sent, so departments with blank
                        // names never reach the API.
                        var departmentList = Mapper.Map<List<DepartmentDTO>>(validDepartments);

                        var createResult = await Api.CreateDepartments(departmentList);

                        // An empty reply is not treated as an error. A warning records how many
                        // departments were requested, and an empty array is returned.
                        if (!createResult.Any())
                        {
                            Logger.LogWarning("СКУД не вернул созданных подразделений. Запрошено: {Count}.", departmentList.Count);
                            return Array.Empty<Department>();
                        }

                        var creationResult = Mapper.Map<IEnumerable<Department>>(createResult);
                        // Falls back to an empty collection if the mapper yields null, so callers
                        // never receive null.
                        return creationResult ?? [];
                    },
                    "массовом создании подразделений",
                    () => Logger.LogInformation(
                        "Начало создания {ValidCount} подразделений из {TotalCount} полученных.",
                        validDepartments.Count,
                        departments.Count()
                    ),
                    createdDeps => Logger.LogInformation(
                        "Успешно создано {Count} подразделений.",
                        createdDeps.Count()
                    )
                );
            }
            Logger.LogWarning("Нет валидных подразделений для создания (имя не задано).");
            return Array.Empty<Department>();
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteDepartment(Department department)
        {
            ArgumentNullException.ThrowIfNull(department);
            // A null SigurId becomes 0, which ValidateId rejects with an
            // ArgumentOutOfRangeException naming "SigurId". Because of this, the .Value read
            // inside the delegate is only reached with a positive id. The exception is raised
            // before the base helper runs.
            ValidateId(department.SigurId ?? 0, nameof(department.SigurId));

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // A false result from the API is returned as is and is not converted into an
                    // exception. The success callback logs it as "неудачно".
                    return await Api.DeleteDepartamentById(department.SigurId.Value);
                },
                    "удалении подразделения",
                    () => Logger.LogInformation("Начало операции по удалению подразделения"),
                    (deleteDepResult) => Logger.LogInformation(
                        "Удаление подразделения ID {Id} завершено: {Status}.",
                        department.SigurId,
                        deleteDepResult ? "успешно" : "неудачно"
                    )
            );
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteDepartmentById(int id)
        {
            ValidateId(id);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The outcome is logged inside the delegate as well as by the success
                    // callback, so the same message can appear twice per call.
                    var deleteDepResult = await Api.DeleteDepartamentById(id);
                    Logger.LogInformation(
                        "Удаление подразделения ID {Id} завершено: {Status}.",
                        id,
                        deleteDepResult ? "успешно" : "неудачно"
                    );
                    return deleteDepResult;
                },
                "удалении подразделения по ID",
                () => Logger.LogInformation("Начало операции по удалению подразделения по ID"),
                (deleteDepResult) => Logger.LogInformation(
                    "Удаление подразделения ID {Id} завершено: {Status}.",
                    id,
                    deleteDepResult ? "успешно" : "неудачно"
                )
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Department>> DeleteDepartments(IEnumerable<Department> departments)
        {
            // The lifted comparison d?.SigurId > 0 is false for null elements and null ids. For
            // example, [null, {SigurId=null}, {SigurId=0}, {SigurId=5}] keeps only the department
            // with id 5.
            var validDepartments = departments.Where(d => d?.SigurId > 0).ToList();
            if (validDepartments.Count == 0)
            {
                Logger.LogWarning("Нет валидных подразделений для удаления.");
                return Array.Empty<Department>();
            }

            // Written at debug level before the helper's own start log, so it appears even when
            // the call later fails.
            Logger.LogDebug("Подготовлено {Count} подразделений для удаления.", validDepartments.Count);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var depDTOs = Mapper.Map<List<DepartmentDTO>>(validDepartments);
                    var deleteDepResult = await Api.DeleteDepartments(depDTOs);

                    // An empty reply is logged at information level rather than as a warning,
                    // because the departments may already be gone. The method then returns an
                    // empty collection.
                    if (!deleteDepResult.Any())
                    {
                        Logger.LogInformation("СКУД не вернул удалённых подразделений. Возможно, они уже удалены.");
                        return [];
                    }

                    var deleteDepartments = Mapper.Map<IEnumerable<Department>>(deleteDepResult);
                    return deleteDepartments ?? [];
                },
                "массовом удалении подразделений",
                () => Logger.LogInformation("Начало операции удаления списка подразделений"),
                (deletedDeps) => Logger.LogInformation(
                    "Успешно удалено {Count} подразделений.",
                    deletedDeps.Count()
                )
            );
        }

        /// <inheritdoc/>
        public Task<Department> GetDepartmentById(int departmentId)
        {

            // The method is not async, so an id of zero or less throws SigurIntegrationException
            // synchronously at the call site rather than inside the returned task. The inner
            // ArgumentException carries the parameter name.
            if(departmentId <= 0)
            {
                throw new SigurIntegrationException("Некорректный идентификатор подразделения", new ArgumentException(nameof(departmentId)));
            }

            // Api.GetDepartmentById is passed as a method group, so the base helper performs the
            // fetch and the DTO-to-domain mapping. The string is the message used when nothing is
            // found.
            return GetEntityByIdAsync<DepartmentDTO, Department>(
                departmentId,
                Api.GetDepartmentById,
                "Подразделение не найдено в СКУД",
                () => Logger.LogInformation("Запрос получения подразделения по идентификатору"),
                dep => Logger.LogInformation(
                    "Получено подразделение {DepName} по идентификатору {DepId}",
                    _masker.MaskFullName(dep.Name),
                    departmentId
                )
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Department>> GetAllDepartments()
        {
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The stopwatch covers only the remote call. It is stopped before the empty
                    // check and mapping, so the logged milliseconds exclude mapping time.
                    Stopwatch stopWatch = Stopwatch.StartNew();

                    // Materialising once lets Count and the mapper use the same list without
                    // enumerating the API result again.
                    var depResult = (await Api.GetAllDepartments()).ToList();

                    stopWatch.Stop();

                    if (depResult.Count == 0)
                    {   
                        Logger.LogWarning("СКУД вернул пустой список подразделений.");
                        return [];
                    }

                    // The debug line is skipped for an empty reply, because that branch returns
                    // earlier.
                    Logger.LogDebug("Успешно получен список подразделений. Получено {DepCout} затраченное время составило {ExpTime} мсек",depResult.Count, stopWatch.ElapsedMilliseconds);

                    var deps = Mapper.Map<IEnumerable<Department>>(depResult);
                    return deps ?? [];
                },
                "получении всех подразделений",
                () => Logger.LogInformation("Начало операции получения списка подразделений из СКУД."),
                deps => Logger.LogInformation(
                    "Получено {Count} подразделений из СКУД.",
                    deps.Count()
                )
            );
        }

        /// <inheritdoc/>
        public async Task<Department> UpdateDepartment(Department department)
        {
            // The same null and id checks as DeleteDepartment run here, outside the helper. A
            // missing or non-positive SigurId throws ArgumentOutOfRangeException directly.
            ArgumentNullException.ThrowIfNull(department);

            // Проверка наличия ID
            ValidateId(department.SigurId ?? 0, nameof(department.SigurId));

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var updateDto = Mapper.Map<DepartmentDTO>(department);
                    // A null reply is turned into SigurIntegrationException inside the delegate,
                    // so it passes through the base helper like any other failure.
                    var updateResult = await Api.UpdateDepartment(updateDto)
                                       ?? throw new SigurIntegrationException(
                                           $"СКУД не вернул обновлённое подразделение (ID: {department.SigurId}).");
                    return Mapper.Map<Department>(updateResult);
                },
                $"обновлении подразделения (ID: {department.SigurId})",
                () => Logger.LogInformation("Обновление подразделения ID {Id}.", department.SigurId),
                updatedDep => Logger.LogDebug(
                    "Подразделение '{Name}' (ID: {Id}) успешно обновлено.",
                    updatedDep.Name, updatedDep.SigurId
                )
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Department>> UpdateDepartments(IEnumerable<Department> departments)
        {
            // Null elements and non-positive ids are dropped. Distinct then removes duplicates
            // according to Department's equality, so the same instance passed twice is sent once.
            var validDepartments = departments
                .Where(d => d?.SigurId > 0)
                .Distinct()
                .ToList();

            if (validDepartments.Any())
            {
                return await ExecuteWithLoggingAndExceptionHandlingAsync(
                    async () =>
                    {
                        
                        // Maps the deduplicated list, so the requested count in the success log is
                        // the post-filter count, not the caller's count.
                        var updateDTO = Mapper.Map<IEnumerable<DepartmentDTO>>(validDepartments);

                        var updateResult = (await Api.UpdateDepartaments(updateDTO)).ToList();

                        // An empty reply produces a warning and an empty array rather than an
                        // exception.
                        if (updateResult.Count == 0)
                        {
                            Logger.LogWarning("СКУД не вернул обновлённых подразделений.");
                            return Array.Empty<Department>();
                        }

                        var deps = Mapper.Map<IEnumerable<Department>>(updateResult);
                        return deps ?? [];
                    },
                    "массовом обновлении подразделений",
                    () => Logger.LogInformation("Начало операции обновления подразделений"),
                    updatesDeps => Logger.LogDebug(
                        "Обновлено {UpdatedCount} подразделений из {RequestedCount}.",
                        updatesDeps.Count(),
                        validDepartments.Count
                    )
                );
            }
            Logger.LogWarning("Нет валидных подразделений для обновления.");
            return Array.Empty<Department>();
        }


        /// <inheritdoc/>
        public async Task<IEnumerable<Department>> GetDepartmentsByName(string predicate)
        {

            // A null, empty or whitespace search string skips the API entirely and returns an
            // empty array after a warning.
            if (!string.IsNullOrWhiteSpace(predicate))
            {
                return await ExecuteWithLoggingAndExceptionHandlingAsync(
                    async () =>
                    {

                        // The method name allows a null result, but the reply is enumerated by
                        // ToList at once.
                        var depResult = (await Api.GetDepartmentsOrNullByName(predicate)).ToList();

                        if (depResult.Count == 0)
                        {
                            Logger.LogInformation("Подразделения с именем '{Name}' не найдены.", predicate);
                            return Array.Empty<Department>();
                        }

                        var deps = Mapper.Map<IEnumerable<Department>>(depResult);
                        return deps ?? [];
                    },
                    $"поиске подразделений по имени '{predicate}'",
                    () => Logger.LogInformation("Начало операции поиска подразделения по наименованию"),
                    foundedDeps => Logger.LogDebug(
                        "Найдено {Count} подразделений по имени '{Name}'.",
                        foundedDeps.Count(),
                        predicate
                    )
                );
            }
            Logger.LogWarning("Поисковый запрос по имени подразделения пуст.");
            return Array.Empty<Department>();
        }

        /// <inheritdoc/>
        public Task<int> GetDepartmentsCount()
        {
            // The helper's task is returned directly without awaiting, so this method adds no
            // state machine of its own.
            return ExecuteWithLoggingAndExceptionHandlingAsync(
                    async () =>
                    {
                        return await Api.GetDepartmentsCount();
                    },
                    "получении количества подразделений",
                    () => Logger.LogInformation("Начало операции получения значения количества подразделений"),
                    (count) => Logger.LogInformation("Операция завершилась успешно. Получено значение количества подразделений : {DepCount}", count)
                );
        }

        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<Department>> GetAllDepartmentsPaging(int offset, int limit)
        {
            // The limit is clamped before the offset is checked. Negative values and values above
            // 3000 both become 3000. For example, -1 → 3000, 5000 → 3000, 0 stays 0 and 100 stays
            // 100.
            if(limit <0 || limit > 3000)
            {
                limit = 3000;
            }
            // The method is async, so this SigurIntegrationException ends up in the returned task
            // rather than being thrown at the call site. The inner exception names offset.
            if (offset < 0)
            {
                Logger.LogWarning("Попытка получения списка подразделений с невалидным стартовым индексом - значение обязано быть положительным");
                throw new SigurIntegrationException("Некорректный стартовый индекс подразделения", new ArgumentOutOfRangeException(nameof(offset)));
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The clamped limit is what reaches the API.
                    var depResult = (await Api.GetAllDepartmentsPaging(offset, limit)).ToList();

                    if (!depResult.Any())
                    {
                        Logger.LogWarning("СКУД вернул пустой список подразделений.");
                        return Array.Empty<Department>();
                    }

                    // Mapping targets IReadOnlyCollection to match the return type. The
                    // empty-reply branch returns Array.Empty, which also satisfies it.
                    var deps = Mapper.Map<IReadOnlyCollection<Department>>(depResult);
                    return deps ?? [];
                },
                "получении всех подразделений",
                () => Logger.LogInformation("Начало операции получения списка подразделений из СКУД."),
                deps => Logger.LogInformation(
                    "Получено {Count} подразделений из СКУД.",
                    deps.Count()
                )
            );
        }

        /// <inheritdoc/>
        public Task<Department> AddDepartment(DepartmentBase department)
        {
            // The method is not async, so both the mapping failure and the blank-name exception
            // below are thrown synchronously to the caller.
            if (!string.IsNullOrWhiteSpace(department.Name))
            {
                // Maps to the base DTO type used for creation. A null mapping result stops the
                // operation before any API call.
                var newDep = Mapper.Map<DepartmentDTOBase>(department)
                             ?? throw new InvalidOperationException("Не удалось преобразовать DepartmentBase в DepartmentDTOBase.");

                // The create helper receives a delegate that calls the API with the already-mapped
                // DTO, plus the entity label and a null third argument. It returns the resulting
                // Department task unchanged.
                return ExecuteCreateEntityAsync<DepartmentDTO, Department>(
                    () => Api.AddDepartment(newDep),
                    "Подразделение",
                    null,
                    () => Logger.LogInformation("Начало создания подразделения '{DepName}'",department.Name),
                    createdDepartment => Logger.LogInformation(
                        "Создано подразделение '{DepName}' и ID '{DepId}'",
                        createdDepartment.Name,
                        createdDepartment.SigurId
                    )
                );
            }
            // The error is logged before throwing. The inner ArgumentNullException names "Name",
            // the field that failed.
            Logger.LogError("Имя подразделения не задано. Создание отменено.");
            throw new SigurIntegrationException("Невалидное наименование подразделения", new ArgumentNullException("Name"));
        }

        /// <inheritdoc/>
        public async Task<int> GetFilteredDepartmentsCount(DepartmentsCountFilter filter)
        {
            // The filter is forwarded to the API unchanged. No local checks are made on it.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    return await Api.GetDepartmentCountByFilters(filter);
                },
                "получении количества подразделений по фильтру",
                () => Logger.LogInformation("Начало операции получения количества департаментов по поисковому фильтру"),
                (depCount) => Logger.LogInformation(
                    "Получено количество '{DepCount}' департаментов по поисковому фильтру",depCount
                )
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Department>> GetFilteredDepartments(DepartmentsFilter filter)
        {
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The filter is passed through as is. An empty match returns an empty array
                    // with a warning instead of an exception.
                    var depResult = await Api.GetFilteredDepartmentsByFilters(filter);

                    if (!depResult.Any())
                    {
                        Logger.LogWarning("По заданному фильтру подразделения не найдены.");
                        return Array.Empty<Department>();
                    }

                    var deps = Mapper.Map<IEnumerable<Department>>(depResult);
                    return deps ?? [];
                },
                "получении подразделений по фильтру",
                () => Logger.LogInformation("Начало операции поиска подразделений по фильтру"),
                filterDeps => Logger.LogInformation(
                    "Получено {Count} подразделений по фильтру.",
                    filterDeps.Count()
                )
            );
        }

        /// <summary>
        /// Валидирует идентификатор подразделения.
        /// </summary>
        private static void ValidateId(int id, string paramName = "id")
        {
            // Zero and negative ids are both rejected, and the exception carries the supplied
            // parameter name and the offending value. For example, a null SigurId passed as 0
            // throws with paramName "SigurId" and actual value 0.
            if (id <= 0)
                throw new ArgumentOutOfRangeException(paramName, id, "Идентификатор подразделения должен быть больше нуля.");
        }
    }
}
