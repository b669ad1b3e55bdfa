/*
 * Validates vehicle, employee and access-rule identifiers, calls the SIGUR API through the shared
 * Api from SigurIntegrationServiceBase, and maps returned DTOs to domain models with Mapper. Each
 * API call runs inside ExecuteWithLoggingAndExceptionHandlingAsync, which receives the work
 * delegate, a Russian operation description and start and, where given, success log callbacks.
 * Input validation runs before that wrapper: a bad identifier or list is logged as a warning and
 * thrown as SigurIntegrationException without reaching the API. Binding and unbinding against
 * access rules share ValidateAccessRuleAndPointIds, and the single-rule overloads wrap their rule
 * id in a one-element array and delegate to the array versions.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Syberia.Integration.Sigur.Application.Services;

/// <summary>
/// Implements <see cref="IAccessPointsService"/> to manage access point operations, 
/// including vehicle association, retrieval of access points and hierarchy folders, 
/// and control of access rule bindings in the SIGUR integration system.
/// </summary>
/// <param name="api">The SIGUR API service.</param>
/// <param name="logger">Logger for diagnostics.</param>
/// <param name="mapper">AutoMapper instance for mapping DTOs to domain objects.</param>
internal sealed class AccessPointsService(
    ISigurApiService api,
    ILogger<AccessPointsService> logger,
    IMapper mapper)
    : SigurIntegrationServiceBase(api, mapper, logger), IAccessPointsService
{
    /// <inheritdoc/>
    public async Task AssociateAccessPointsWithVehicleByIds(int vehicleId, int[] accessPointsIds)
    {
        // Zero and negative vehicle ids are rejected; the ArgumentOutOfRangeException is attached
        // as the inner exception so callers catching SigurIntegrationException can still see the
        // parameter name.
        if (vehicleId <= 0)
        {
            var message = "Идентификатор транспортного средства недопустим. Должен быть больше 0.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message, new ArgumentOutOfRangeException(nameof(vehicleId)));
        }

        // Emptiness is checked before filtering so an empty request gets its own message, separate
        // from one where every id is invalid; a null array fails here in LINQ's Any with
        // ArgumentNullException.
        if (!accessPointsIds.Any())
        {
            var message = "Список идентификаторов точек доступа пуст. Операция привязки отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        // Duplicates and non-positive ids are dropped, e.g. [3, 3, 0, -1, 5] leaves {3, 5}; only
        // this filtered array is sent to the API.
        var validAccessPointIds = accessPointsIds
            .Distinct()
            .Where(id => id > 0)
            .ToArray();

        // Reached when the input was non-empty but held only ids ≤ 0, e.g. [0, -2].
        if (!validAccessPointIds.Any())
        {
            var message = "Все идентификаторы точек доступа недопустимы (≤ 0). Операция привязки отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        // The start log reports the count after filtering, so [3, 3, 0, 5] logs 2 points, not 4.
        await ExecuteWithLoggingAndExceptionHandlingAsync(
            () => Api.CreateBindingsForVehicle(vehicleId, validAccessPointIds),
            $"привязке точек доступа к транспортному средству (ID: {vehicleId})",
            () => Logger.LogInformation("Начало привязки {Count} точек доступа к транспортному средству с ID {VehicleId}.",
                                       validAccessPointIds.Length, vehicleId),
            () => Logger.LogInformation("Привязка точек доступа к транспортному средству с ID {VehicleId} успешно завершена.",
                                       vehicleId));
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPoint>> GetAccessPointsForVehicleById(int vehicleId)
    {
        // Unlike the other guards here, this throws ArgumentOutOfRangeException directly rather
        // than SigurIntegrationException, and it fires before the wrapper, so no operation logging
        // happens.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(vehicleId, nameof(vehicleId));

        return await ExecuteWithLoggingAndExceptionHandlingAsync(
            async () =>
            {
                var accessPointsDto = await Api.GetAccessPointsByVehicleId(vehicleId);

                // An empty API result is treated as a normal outcome: a warning and an empty
                // sequence, not an error.
                if (!accessPointsDto.Any())
                {
                    Logger.LogWarning("СКУД вернул пустой список точек доступа для транспортного средства с ID {VehicleId}.",
                                     vehicleId);
                    return [];
                }

                var result = Mapper.Map<IEnumerable<AccessPoint>>(accessPointsDto);

                // A non-empty DTO list that maps to null or to nothing counts as a failure; the
                // exception is thrown inside the delegate, so it passes through
                // ExecuteWithLoggingAndExceptionHandlingAsync.
                if (result != null && result.Any())
                    return result;
                var msg = $"Маппинг завершён, но результирующая коллекция точек доступа пуста для транспортного средства с ID {vehicleId}.";
                Logger.LogWarning(msg);
                throw new SigurIntegrationException(msg);
            },
            $"получении точек доступа для транспортного средства (ID: {vehicleId})",
            () => Logger.LogInformation("Начало получения точек доступа для транспортного средства с ID {VehicleId}.",
                                       vehicleId),
            points => Logger.LogInformation("Ассоциирование точек доступа дял транспортного средства успешно завершено. " +
                    "Получено точек '{PointsCount}'",
                                           points.Count()));
    }

    /// <inheritdoc/>
    public async Task DisassociateAccessPointsWithVehicleByIds(int vehicleId, int[] accessPointsIds)
    {
        if (vehicleId <= 0)
        {
            var message = "Идентификатор транспортного средства недопустим. Должен быть больше 0.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message, new ArgumentOutOfRangeException(nameof(vehicleId)));
        }

        if (!accessPointsIds.Any())
        {
            var message = "Список идентификаторов точек доступа пуст. Операция отвязки отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        // Same filtering as in association, e.g. [7, 7, -3] leaves {7}; the result goes to
        // DeleteAccessPointsByVehicleId.
        var validAccessPointIds = accessPointsIds
            .Distinct()
            .Where(id => id > 0)
            .ToArray();

        if (!validAccessPointIds.Any())
        {
            var message = "Все идентификаторы точек доступа недопустимы (≤ 0). Операция отвязки отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        await ExecuteWithLoggingAndExceptionHandlingAsync(
            () => Api.DeleteAccessPointsByVehicleId(vehicleId, validAccessPointIds),
            $"отвязке точек доступа от транспортного средства (ID: {vehicleId})",
            () => Logger.LogInformation("Начало отвязки {Count} точек доступа от транспортного средства с ID {VehicleId}.",
                                       validAccessPointIds.Length, vehicleId),
            () => Logger.LogInformation("Отвязка точек доступа от транспортного средства с ID {VehicleId} успешно завершена.",
                                       vehicleId));
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPointRuleBinding>> GetAccessPointRuleBindings()
    {
        return await ExecuteWithLoggingAndExceptionHandlingAsync(
            async () =>
            {
                // No emptiness check here: whatever the API returns is mapped, and no success
                // callback is passed, so only the start message and the count below are logged.
                var accessPointRuleRelations = await Api.GetAccessPointAccessRuleRelationsDto();
                var result = Mapper.Map<IEnumerable<AccessPointRuleBinding>>(accessPointRuleRelations);
                // A null mapping result is logged as 0 and replaced by an empty sequence, so
                // callers never receive null from this method.
                Logger.LogInformation("Получено {Count} связей точек доступа и правил доступа.", result?.Count() ?? 0);
                return result ?? [];
            },
            "получении связей точек доступа и правил доступа",
            () => Logger.LogInformation("Начало операции получения точек доступа по ИД правил доступа"));
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPoint>> GetAccessPointsForEmployeeById(int employeeId)
    {
        // The valid path returns from inside the if; ids ≤ 0 fall through to the warning and throw
        // below, which, unlike the vehicle guards, carries no inner exception.
        if (employeeId > 0)
        {
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var accessPointsDto = await Api.GetAccessPointsByEmployeeId(employeeId);

                    // As with vehicles, an empty list from the API yields an empty sequence, while
                    // a non-empty list that maps to nothing is thrown as an error.
                    if (!accessPointsDto.Any())
                    {
                        Logger.LogWarning("Система IL не вернула точек доступа для сотрудника с ID {EmployeeId}.",
                                         employeeId);
                        return [];
                    }

                    var result = Mapper.Map<IEnumerable<AccessPoint>>(accessPointsDto);

                    if (result != null && result.Any())
                        return result;
                    var msg = $"Маппинг завершён, но результирующая коллекция точек доступа пуста для сотрудника с ID {employeeId}.";
                    Logger.LogWarning(msg);
                    throw new SigurIntegrationException(msg);
                },
                $"получении точек доступа для сотрудника (ID: {employeeId})",
                () => Logger.LogInformation("Начало получения точек доступа для сотрудника с ID {EmployeeId}.",
                                           employeeId));
        }

        var message = "Идентификатор сотрудника недопустим. Должен быть больше 0.";
        Logger.LogWarning(message);
        throw new SigurIntegrationException(message);
    }

    /// <inheritdoc/>
    public async Task AssociateAccessPointsWithEmployeeByIds(int employeeId, int[] accessPointsIds)
    {
        // Same guard order as the vehicle methods: id, then empty list, then all-invalid list;
        // none of these attach an inner exception.
        if (employeeId <= 0)
        {
            var message = "Идентификатор сотрудника недопустим. Должен быть больше 0.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        if (!accessPointsIds.Any())
        {
            var message = "Список идентификаторов точек доступа пуст. Операция привязки отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        var validAccessPointIds = accessPointsIds
            .Distinct()
            .Where(id => id > 0)
            .ToArray();

        if (!validAccessPointIds.Any())
        {
            var message = "Все идентификаторы точек доступа недопустимы (≤ 0). Операция привязки отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        // Only the deduplicated positive ids reach CreateBindingsForEmployee, and the start log
        // counts them.
        await ExecuteWithLoggingAndExceptionHandlingAsync(
            () => Api.CreateBindingsForEmployee(employeeId, validAccessPointIds),
            $"привязке точек доступа к сотруднику (ID: {employeeId})",
            () => Logger.LogInformation("Начало привязки {Count} точек доступа к сотруднику с ID {EmployeeId}.",
                                       validAccessPointIds.Length, employeeId),
            () => Logger.LogInformation("Привязка точек доступа к сотруднику с ID {EmployeeId} успешно завершена.",
                                       employeeId));
    }

    /// <inheritdoc/>
    public async Task DisassociateAccessPointsWithEmployeeByIds(int employeeId, int[] accessPointsIds)
    {
        // Mirrors AssociateAccessPointsWithEmployeeByIds, differing only in the messages and the
        // API call.
        if (employeeId <= 0)
        {
            var message = "Идентификатор сотрудника недопустим. Должен быть больше 0.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        if (!accessPointsIds.Any())
        {
            var message = "Список идентификаторов точек доступа пуст. Операция отвязки отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        var validAccessPointIds = accessPointsIds
            .Distinct()
            .Where(id => id > 0)
            .ToArray();

        if (!validAccessPointIds.Any())
        {
            var message = "Все идентификаторы точек доступа недопустимы (≤ 0). Операция отвязки отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        // DeleteAccessPointsByEmployeeId receives the filtered ids, e.g. [4, 0, 4] sends {4}.
        await ExecuteWithLoggingAndExceptionHandlingAsync(
            () => Api.DeleteAccessPointsByEmployeeId(employeeId, validAccessPointIds),
            $"отвязке точек доступа от сотрудника (ID: {employeeId})",
            () => Logger.LogInformation("Начало отвязки {Count} точек доступа от сотрудника с ID {EmployeeId}.",
                                       validAccessPointIds.Length, employeeId),
            () => Logger.LogInformation("Отвязка точек доступа от сотрудника с ID {EmployeeId} успешно завершена.",
                                       employeeId));
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPoint>> GetHierarchyFolders()
    {
        return await ExecuteWithLoggingAndExceptionHandlingAsync(
            async () =>
            {
                var folders = await Api.GetHierarchyAccessPointsFolders();
                // An empty folder list skips the mapper, and a null mapping result becomes an
                // empty sequence, so no case here throws on empty data.
                return folders.Any()
                    ? Mapper.Map<IEnumerable<AccessPoint>>(folders) ?? []
                    : [];
            },
            "получении иерархии папок точек доступа",
            () => Logger.LogInformation("Начало получения иерархии папок точек доступа из IL."));
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPoint>> GetAccessPoints()
    {
        return await ExecuteWithLoggingAndExceptionHandlingAsync(
            async () =>
            {
                var accessPoints = await Api.GetAccessPoints();
                // Same empty and null handling as GetHierarchyFolders, applied to the full access
                // point list.
                return accessPoints.Any()
                    ? Mapper.Map<IEnumerable<AccessPoint>>(accessPoints) ?? []
                    : [];
            },
            "получении всех точек доступа",
            () => Logger.LogInformation("Начало получения всех точек доступа из IL."));
    }

    /// <inheritdoc/>
    public async Task<AccessPoint?> GetAccessPointById(int id)
    {
        // Positive ids go to the API; ids ≤ 0 fall through to the warning and throw below.
        if (id > 0)
        {
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var result = await Api.GetAccessPointById(id);
                    // The API result is mapped without an emptiness or null check, and the
                    // mapper's output is returned as it is.
                    return Mapper.Map<AccessPoint>(result);
                },
                $"получении точки доступа по ID {id}",
                () => Logger.LogInformation("Начало получения точки доступа с ID {Id} из IL.", id));
        }
        var message = "Идентификатор точки доступа недопустим. Должен быть больше 0.";
        Logger.LogWarning(message);
        throw new SigurIntegrationException(message);
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPointRuleBinding>> GetAccessPointRuleBindingsByRuleId(int accessRuleId)
    {
        // Positive rule ids go to the API; ids ≤ 0 fall through to the warning and throw below.
        if (accessRuleId > 0)
        {
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var result = await Api.GetAccessPointsByAccessRuleId(accessRuleId);
                    // Unlike GetAccessPointRuleBindings, the mapped result is returned without
                    // replacing null by an empty sequence.
                    return Mapper.Map<IEnumerable<AccessPointRuleBinding>>(result);
                },
                $"получении связей точек доступа по правилу доступа (ID: {accessRuleId})",
                () => Logger.LogInformation("Начало операции получения точек доступа по идентификатору правила доступа"));
        }
        var message = "Идентификатор правила доступа недопустим. Должен быть больше 0.";
        Logger.LogWarning(message);
        throw new SigurIntegrationException(message);
    }

    /// <inheritdoc/>
    public async Task UnSigningAccessPointFromAccessRule(int[] accessRuleIds, int[] accessPointsIds)
    {
        (accessRuleIds, accessPointsIds) = ValidateAccessRuleAndPointIds(accessRuleIds, accessPointsIds, "отвязке");

        // Uses the parameters as reassigned by ValidateAccessRuleAndPointIds, so only the distinct
        // positive ids are unassigned.
        await ExecuteWithLoggingAndExceptionHandlingAsync(
            () => Api.UnAssignAccessPointToAccessRuleIds(accessRuleIds, accessPointsIds),
            "отвязке точек доступа от правил доступа",
            () => Logger.LogInformation("Начало отвязки точек доступа от правил доступа в IL."),
            () => Logger.LogInformation("Отвязка точек доступа от правил доступа в IL успешно завершена."));
    }

    /// <inheritdoc/>
    public async Task SigningAccessPointFromAccessRule(IEnumerable<int> accessRuleIds, IEnumerable<int> accessPointsIds)
    {
        // Null sequences become empty arrays so validation reports an empty list instead of
        // failing on null; each sequence is also enumerated once into an array.
        var ruleIds = accessRuleIds?.ToArray() ?? [];
        var pointIds = accessPointsIds?.ToArray() ?? [];

        (ruleIds, pointIds) = ValidateAccessRuleAndPointIds(ruleIds, pointIds, "привязке");

        await ExecuteWithLoggingAndExceptionHandlingAsync(
            () => Api.AssignAccessPointToAccessRuleIds(ruleIds, pointIds),
            "привязке точек доступа к правилам доступа",
            () => Logger.LogInformation("Начало привязки точек доступа к правилам доступа в IL."),
            () => Logger.LogInformation("Привязка точек доступа к правилам доступа в IL успешно завершена."));
    }

    /// <summary>
    /// Validates access rule and access point identifiers, ensuring they are non-empty and contain at least one valid value greater than 0.
    /// </summary>
    /// <param name="ruleIds">The array of access rule identifiers to validate.</param>
    /// <param name="pointIds">The array of access point identifiers to validate.</param>
    /// <param name="operationType">The type of operation (e.g., "привязке" or "отвязке") to include in warning and error messages.</param>
    /// <returns>The distinct identifiers greater than 0.</returns>
    private (int[] RuleIds, int[] PointIds) ValidateAccessRuleAndPointIds(int[] ruleIds, int[] pointIds, string operationType)
    {
        // Both emptiness checks run before any filtering, so rules [0] with points [] reports the
        // empty point list, not the invalid rule.
        if (!ruleIds.Any())
        {
            var message = $"Список идентификаторов правил доступа пуст. Операция {operationType} отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        if (!pointIds.Any())
        {
            var message = $"Список идентификаторов точек доступа пуст. Операция {operationType} отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        // Both lists are filtered before either is judged, e.g. rules [2, 2, -1] become {2}.
        var validRuleIds = ruleIds.Distinct().Where(x => x > 0).ToArray();
        var validPointIds = pointIds.Distinct().Where(x => x > 0).ToArray();

        // Rules are judged before points, so rules [0] with points [0] reports the rule list.
        if (!validRuleIds.Any())
        {
            var message = $"Все идентификаторы правил доступа недопустимы (≤ 0). Операция {operationType} отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        if (!validPointIds.Any())
        {
            var message = $"Все идентификаторы точек доступа недопустимы (≤ 0). Операция {operationType} отменена.";
            Logger.LogWarning(message);
            throw new SigurIntegrationException(message);
        }

        // The caller replaces its own arrays with these, so only the filtered ids reach the API.
        return (validRuleIds, validPointIds);
    }

    /// <inheritdoc/>
    public async Task SigningAccessPointFromAccessRule(int accessRuleId, int[] accessPointsIds)
    {
        // The collection expression cannot become an int, so this call binds to the IEnumerable
        // overload; a rule id ≤ 0 fails there with the all-invalid-rules message.
        await SigningAccessPointFromAccessRule([accessRuleId], accessPointsIds);
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPoint>> UnSigningAccessPointFromAccessRule(int accessRuleId, int[] accessPointsIds)
    {
        // Delegates to the array overload, then returns an empty sequence; no access points are
        // read back.
        await UnSigningAccessPointFromAccessRule([accessRuleId], accessPointsIds);
        return [];
    }
}
