/*
 * Application-level operations on Sigur access rules: reading rules with their access points,
 * creating, updating and deleting rules, and subscribing or unsubscribing employees and vehicles.
 * Methods that take ids validate them before anything else. Each method then runs its API work
 * through the inherited ExecuteWithLoggingAndExceptionHandlingAsync, passing a context phrase, a
 * start log action and usually a completion log action. TryGetAllAccessRules, GetAccessRuleById
 * and UpdateAccessRule fill AccessPointIds from access-point binding rows, and TryCreateAccessRule
 * fills them from its input. Grammar services supply the count and word form for completion logs.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Services.Interfaces;

using Microsoft.Extensions.Logging;

namespace Syberia.Integration.Sigur.Application.Services
{
    /// <summary>
    /// api, mapper and logger go to SigurIntegrationServiceBase and are used below as Api, Mapper
    /// and Logger. The three grammar services are kept in fields for log wording.
    /// </summary>
    internal sealed class AccessRulesService(
        ISigurApiService api,
        IMapper mapper,
        ILogger<AccessRulesService> logger,
        IAccessRuleGrammarService accessRuleGrammarService,
        IEmployeeGrammarService employeeGrammarService,
        IVehicleGrammarService vehicleGrammarService
    ) : SigurIntegrationServiceBase(api, mapper, logger),
        IAccessRulesService
    {
        private readonly IAccessRuleGrammarService _accessRuleGrammarService = accessRuleGrammarService;
        private readonly IEmployeeGrammarService _employeeGrammarService = employeeGrammarService;
        private readonly IVehicleGrammarService _vehicleGrammarService = vehicleGrammarService;

        /// <inheritdoc/>
        public async Task<IEnumerable<AccessRule>> GetAccessRulesByVehicleId(int vehicleId)
        {
            // Validation runs outside the wrapper, before the start log and before any API call.
            ValidateSigurId(vehicleId, nameof(vehicleId));

            // The ?? [] turns a null mapping result into an empty sequence, so the completion
            // action always has a collection to count.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<IEnumerable<AccessRule>>(await Api.GetAccessRulesForVehicleId(vehicleId)) ?? [],
                $"получении правил доступа транспортного средства (ID: {vehicleId})",
                () => Logger.LogInformation("Начало получения правил доступа транспортного средства ID {Id}", vehicleId),
                rules =>
                {
                    // The grammar service counts the mapped rules and chooses the word form
                    // printed after the count.
                    var (count, form) = _accessRuleGrammarService.GetCountAndForm(rules);
                    Logger.LogInformation("Для транспортного средства ID {Id} получено {Count} {RuleNotice}.", vehicleId, count, form);
                });
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Vehicle>> GetVehiclesByAccessRuleId(int accessRuleId)
        {
            ValidateSigurId(accessRuleId, nameof(accessRuleId));

            // The reverse of the previous query: vehicles linked to one rule, counted with the
            // vehicle grammar service.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<IEnumerable<Vehicle>>(await Api.GetVehiclesByAccessRuleId(accessRuleId)) ?? [],
                $"получении транспортных средств правила доступа (ID: {accessRuleId})",
                () => Logger.LogInformation("Начало получения транспортных средств правила доступа ID {Id}", accessRuleId),
                vehicles =>
                {
                    var (count, form) = _vehicleGrammarService.GetCountAndForm(vehicles);
                    Logger.LogInformation("Для правила доступа ID {Id} получено {Count} {VehicleNotice}.", accessRuleId, count, form);
                });
        }

        /// <inheritdoc/>
        public async Task RemoveVehicleFromAccessRuleByIds(int vehicleId, int[] ruleIds)
        {
            // The rule list must be non-empty. An empty ruleIds array is rejected by ValidateIds
            // instead of being sent as a no-op.
            ValidateSigurId(vehicleId, nameof(vehicleId));
            ValidateIds(ruleIds, nameof(ruleIds));

            // The single vehicle is wrapped in a one-element array because the API call takes
            // arrays of vehicles and rules.
            await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.UnsignAccessRuleFromVehicles([vehicleId], ruleIds),
                $"отписке транспортного средства (ID: {vehicleId}) от правил доступа",
                () => Logger.LogInformation("Начало отписки транспортного средства ID {Id} от правил доступа ({Count})", vehicleId, ruleIds.Length),
                () => Logger.LogInformation("Транспортное средство ID {Id} отписано от правил доступа: {RuleIds}", vehicleId, ruleIds));
        }

        /// <inheritdoc/>
        public async Task AddVehicleToAccessRuleByIds(int vehicleId, int[] accessRuleIds)
        {
            ValidateSigurId(vehicleId, nameof(vehicleId));
            ValidateIds(accessRuleIds, nameof(accessRuleIds));

            // Uses the same single-id wrapping as the unsubscribe path, here subscribing the
            // vehicle to every listed rule.
            await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.SignAccessRulesByVehiclesIds([vehicleId], accessRuleIds),
                $"подписке транспортного средства (ID: {vehicleId}) на правила доступа",
                () => Logger.LogInformation("Начало подписки транспортного средства ID {Id} на правила доступа ({Count})", vehicleId, accessRuleIds.Length),
                () => Logger.LogInformation("Транспортное средство ID {Id} подписано на правила доступа: {RuleIds}", vehicleId, accessRuleIds));
        }

        /// <inheritdoc/>
        public async Task AddVehiclesToAccessRules(int[] accessRuleIds, int[] vehicleIds)
        {
            // Both arrays must pass. For example, accessRuleIds [3] with vehicleIds [] fails on
            // vehicleIds.
            ValidateIds(accessRuleIds, nameof(accessRuleIds));
            ValidateIds(vehicleIds, nameof(vehicleIds));

            // The method receives rule ids first, but the API call takes vehicle ids first, so the
            // arguments are swapped here on purpose.
            await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.SignAccessRulesByVehiclesIds(vehicleIds, accessRuleIds),
                "подписке транспортных средств на правила доступа",
                () => Logger.LogInformation("Начало подписки транспортных средств ({VehicleCount}) на правила доступа ({RuleCount})", vehicleIds.Length, accessRuleIds.Length),
                () => Logger.LogInformation("Транспортные средства {VehicleIds} подписаны на правила доступа {RuleIds}", vehicleIds, accessRuleIds));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<AccessRule>> TryGetAllAccessRules()
        {
            // There are no ids to validate. The whole read, including the bindings request, runs
            // inside one wrapped delegate.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // A null mapping becomes an empty list. That path logs a warning and returns
                    // early, skipping the bindings request.
                    var rules = Mapper.Map<List<AccessRule>>(await Api.GetAllAccessRules()) ?? [];
                    if (rules.Count == 0)
                    {
                        Logger.LogWarning("СКУД вернул пустой список правил доступа.");
                        return rules;
                    }

                    // Точки доступа правил берём из связей точек доступа с правилами
                    var points = (await Api.GetAccessPointAccessRuleRelationsDto()).ToLookup(b => b.AccessRuleId, b => b.AccessPointId);
                    // Binding rows are grouped by rule id, and a rule without bindings gets an
                    // empty array rather than null. For example, rows (rule 1, point 10), (1, 11)
                    // and (2, 12) give rule 1 [10, 11] and rule 2 [12].
                    rules.ForEach(r => r.AccessPointIds = points[r.SigurId].ToArray());
                    return rules;
                },
                "получении всех правил доступа",
                () => Logger.LogInformation("Начало операции получения списка правил доступа из СКУД."),
                rules =>
                {
                    // This runs on the early empty-list return as well, so a zero count is logged
                    // after the warning.
                    var (count, form) = _accessRuleGrammarService.GetCountAndForm(rules);
                    Logger.LogInformation("Получено {Count} {RuleNotice} из СКУД.", count, form);
                });
        }

        /// <inheritdoc/>
        public async Task<AccessRule> GetAccessRuleById(int accessRuleId)
        {
            ValidateSigurId(accessRuleId, nameof(accessRuleId));

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // A null rule from the API becomes a SigurIntegrationException, thrown inside
                    // the wrapped delegate.
                    var rawRule = await Api.GetAccessRuleById(accessRuleId)
                                  ?? throw new SigurIntegrationException("Правило доступа не найдено в СКУД");
                    var rule = Mapper.Map<AccessRule>(rawRule);
                    // Point ids come from a second request for the rule's binding rows. No
                    // Distinct is applied, so duplicate rows would repeat an id.
                    rule.AccessPointIds = (await Api.GetAccessPointsByAccessRuleId(accessRuleId)).Select(b => b.AccessPointId).ToArray();
                    return rule;
                },
                $"получении правила доступа по идентификатору {accessRuleId}",
                () => Logger.LogInformation("Запрос получения правила доступа по идентификатору {Id}", accessRuleId),
                rule => Logger.LogInformation(
                    "Получено правило доступа '{Name}' по идентификатору {Id}, точек доступа: {PointCount}",
                    rule.Name, accessRuleId, rule.AccessPointIds.Length));
        }

        /// <inheritdoc/>
        public async Task<AccessRule> UpdateAccessRule(AccessRule accessRule)
        {
            // Null is rejected before the SigurId check, which would otherwise dereference it.
            ArgumentNullException.ThrowIfNull(accessRule);
            ValidateSigurId(accessRule.SigurId, nameof(accessRule.SigurId));

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    try
                    {
                        // The rule is sent as an AccessRuleDTO, with SigurId mapped to Id. A null
                        // response is treated as a failure.
                        var updated = await Api.UpdateAccessRule(Mapper.Map<AccessRuleDTO>(accessRule))
                                      ?? throw new SigurIntegrationException(
                                          $"СКУД не вернул обновлённое правило доступа (ID: {accessRule.SigurId}).");
                        var rule = Mapper.Map<AccessRule>(updated);
                        // Point ids are reloaded from bindings for the returned rule, so the
                        // result reflects Sigur's bindings, not the caller's AccessPointIds.
                        rule.AccessPointIds = (await Api.GetAccessPointsByAccessRuleId(rule.SigurId)).Select(b => b.AccessPointId).ToArray();
                        return rule;
                    }
                    catch (SigurException ex) when (ex.ErrorCode == SigurErrorCode.ObjectNotFound)
                    {
                        // Only ObjectNotFound is absorbed, and the method then returns the same
                        // object that was passed in. Other SigurException codes are not caught
                        // here.
                        Logger.LogWarning("Правило доступа ID {Id} не найдено в СКУД. Возвращено переданное правило.", accessRule.SigurId);
                        return accessRule;
                    }
                },
                $"обновлении правила доступа (ID: {accessRule.SigurId})",
                () => Logger.LogInformation("Обновление правила доступа ID {Id}.", accessRule.SigurId));
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteAccessRuleById(int accessRuleId)
        {
            ValidateSigurId(accessRuleId, nameof(accessRuleId));

            // The API's bool is returned as is, and the completion log turns it into a success or
            // failure word.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.DeleteAccessRule(accessRuleId),
                $"удалении правила доступа (ID: {accessRuleId})",
                () => Logger.LogInformation("Начало операции по удалению правила доступа ID {Id}", accessRuleId),
                deleted => Logger.LogInformation(
                    "Удаление правила доступа ID {Id} завершено: {Status}.",
                    accessRuleId,
                    deleted ? "успешно" : "неудачно"));
        }

        /// <inheritdoc/>
        public async Task<AccessRule> TryCreateAccessRule(AccessRuleBase accessRuleBase)
        {
            ArgumentNullException.ThrowIfNull(accessRuleBase);
            // An empty AccessPointIds passes this check and creates a rule with no bindings. The
            // warning and the throw happen outside the wrapper.
            if (accessRuleBase.AccessPointIds.Any(id => id <= 0))
            {
                Logger.LogWarning("Попытка создания правила доступа с недопустимыми идентификаторами точек доступа (≤ 0).");
                throw new SigurIntegrationException("Некорректный идентификатор точки доступа", new ArgumentOutOfRangeException(nameof(accessRuleBase.AccessPointIds)));
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var created = await Api.CreateAccessRule(Mapper.Map<AccessRuleBaseDTO>(accessRuleBase));
                    // If creation returns null, an AccessRule built from the input is returned
                    // with no SigurId set here and no points bound.
                    if (created is null)
                    {
                        Logger.LogWarning("СКУД не создал правило доступа '{Name}'. Возвращено переданное правило.", accessRuleBase.Name);
                        return new AccessRule
                        {
                            Name = accessRuleBase.Name,
                            Description = accessRuleBase.Description,
                            AccessPointIds = accessRuleBase.AccessPointIds
                        };
                    }

                    var rule = Mapper.Map<AccessRule>(created);
                    // Duplicates are dropped before binding. For example, input [5, 5, 7] binds
                    // [5, 7], and the log reports 2 points.
                    rule.AccessPointIds = accessRuleBase.AccessPointIds.Distinct().ToArray();
                    if (rule.AccessPointIds.Length > 0)
                    {
                        // Binding is a second request made after creation, and it is sent only for
                        // a non-empty point list.
                        await Api.AssignAccessPointToAccessRuleIds([rule.SigurId], rule.AccessPointIds);
                    }

                    Logger.LogInformation(
                        "Создано правило доступа '{Name}' с ID '{Id}', привязано точек доступа: {PointCount}",
                        rule.Name, rule.SigurId, rule.AccessPointIds.Length);
                    return rule;
                },
                $"создании правила доступа '{accessRuleBase.Name}'",
                () => Logger.LogInformation("Начало создания правила доступа '{Name}'", accessRuleBase.Name));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<AccessRule>> GetAccessRulesByEmployeeId(int employeeId)
        {
            ValidateSigurId(employeeId, nameof(employeeId));

            // This mirrors GetAccessRulesByVehicleId for employees. The returned rules do not get
            // AccessPointIds filled here.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<IEnumerable<AccessRule>>(await Api.GetAccessRulesForEmployeeId(employeeId)) ?? [],
                $"получении правил доступа сотрудника (ID: {employeeId})",
                () => Logger.LogInformation("Начало получения правил доступа сотрудника ID {Id}", employeeId),
                rules =>
                {
                    var (count, form) = _accessRuleGrammarService.GetCountAndForm(rules);
                    Logger.LogInformation("Для сотрудника ID {Id} получено {Count} {RuleNotice}.", employeeId, count, form);
                });
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Employee>> GetEmployeesByAccessRuleId(int accessRuleId)
        {
            ValidateSigurId(accessRuleId, nameof(accessRuleId));

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<IEnumerable<Employee>>(await Api.GetEmployeesByAccessRuleId(accessRuleId)) ?? [],
                $"получении сотрудников правила доступа (ID: {accessRuleId})",
                () => Logger.LogInformation("Начало получения сотрудников правила доступа ID {Id}", accessRuleId),
                employees =>
                {
                    var (count, form) = _employeeGrammarService.GetCountAndForm(employees);
                    Logger.LogInformation("Для правила доступа ID {Id} получено {Count} {EmployeeNotice}.", accessRuleId, count, form);
                });
        }

        /// <inheritdoc/>
        public async Task AddEmployeeToAccessRuleByIds(int employee, int[] accessRuleIds)
        {
            ValidateSigurId(employee, nameof(employee));
            ValidateIds(accessRuleIds, nameof(accessRuleIds));

            // The single employee is wrapped in a one-element array for the API call, which takes
            // arrays.
            await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.SignAccessRulesByEmployeeIds([employee], accessRuleIds),
                $"подписке сотрудника (ID: {employee}) на правила доступа",
                () => Logger.LogInformation("Начало подписки сотрудника ID {Id} на правила доступа ({Count})", employee, accessRuleIds.Length),
                () => Logger.LogInformation("Сотрудник ID {Id} подписан на правила доступа: {RuleIds}", employee, accessRuleIds));
        }

        /// <inheritdoc/>
        public async Task RemoveEmployeeFromAccessRuleByIds(int employee, int[] accessRuleIds)
        {
            ValidateSigurId(employee, nameof(employee));
            ValidateIds(accessRuleIds, nameof(accessRuleIds));

            await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.UnsignAccessRulesByEmployeeIds([employee], accessRuleIds),
                $"отписке сотрудника (ID: {employee}) от правил доступа",
                () => Logger.LogInformation("Начало отписки сотрудника ID {Id} от правил доступа ({Count})", employee, accessRuleIds.Length),
                () => Logger.LogInformation("Сотрудник ID {Id} отписан от правил доступа: {RuleIds}", employee, accessRuleIds));
        }

        /// <inheritdoc/>
        public async Task AddEmployeesToAccessRules(int[] accessRuleIds, int[] employeeIds)
        {
            ValidateIds(accessRuleIds, nameof(accessRuleIds));
            ValidateIds(employeeIds, nameof(employeeIds));

            // As with vehicles, the parameters arrive rules first and are swapped so that employee
            // ids come first in the API call.
            await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.SignAccessRulesByEmployeeIds(employeeIds, accessRuleIds),
                "подписке сотрудников на правила доступа",
                () => Logger.LogInformation("Начало подписки сотрудников ({EmployeeCount}) на правила доступа ({RuleCount})", employeeIds.Length, accessRuleIds.Length),
                () => Logger.LogInformation("Сотрудники {EmployeeIds} подписаны на правила доступа {RuleIds}", employeeIds, accessRuleIds));
        }

        /// <summary>
        /// Валидирует список идентификаторов: не пуст и все значения больше нуля.
        /// </summary>
        private void ValidateIds(int[] ids, string paramName)
        {
            // Null, an empty array or any id of 0 or less fails, because the property pattern is
            // false for null. For example, [4, 0] fails and [4, 9] returns.
            if (ids is { Length: > 0 } && ids.All(id => id > 0))
            {
                return;
            }

            // The warning is written before the throw, and this happens before the wrapper is
            // entered.
            Logger.LogWarning("Список идентификаторов '{Param}' пуст или содержит недопустимые значения (≤ 0).", paramName);
            throw new SigurIntegrationException("Некорректный список идентификаторов", new ArgumentException("Список пуст или содержит значения ≤ 0", paramName));
        }
    }
}
