/*
 * Manages vehicles in the access control system: paged and full listing, lookup by id, create,
 * update, archive, delete, removal of pass cards, and assignment of access rules and access
 * points. Each method checks its input, maps domain objects to DTOs, calls Api and maps the
 * replies back. The remote work runs inside the base class's
 * ExecuteWithLoggingAndExceptionHandlingAsync, so failures are logged and exceptions other than
 * integration, API and authentication ones are wrapped in SigurIntegrationException. Methods that
 * take a collection first filter it and return an empty result or false without any API call when
 * nothing valid remains. License plates and initiator names go through ISensitiveDataMasker before
 * reaching any log message.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Enums;
using Syberia.Integration.Sigur.Application.Services.Interfaces;

using Microsoft.Extensions.Logging;

namespace Syberia.Integration.Sigur.Application.Services
{
    internal sealed class VehicleService(
        ISigurApiService api,
        IMapper mapper,
        ILogger<VehicleService> logger,
        ISensitiveDataMasker masker,
        IVehicleGrammarService vehicleGrammarService,
        IAccessRuleGrammarService accessRuleGrammarService
    ) : SigurIntegrationServiceBase(api, mapper, logger),
        IVehicleService
    {
        /// <summary>
        /// Used by Mask for license plates and by Archive for the initiator name, so raw values
        /// never reach the logs.
        /// </summary>
        private readonly ISensitiveDataMasker _masker = masker;
        private readonly IVehicleGrammarService _vehicleGrammarService = vehicleGrammarService;
        /// <summary>
        /// Supplies word forms for the rule counts logged by the access rule methods below.
        /// </summary>
        private readonly IAccessRuleGrammarService _accessRuleGrammarService = accessRuleGrammarService;

        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<Vehicle>> GetVehiclesPaging(int offset, int limit)
        {
            // ValidatePaging runs before the wrapper. A negative offset throws
            // SigurIntegrationException, and a limit below 0 or above 3000 becomes 3000. For
            // example, -1 and 5000 both give 3000, while 0 and 250 pass through unchanged.
            limit = ValidatePaging(offset, limit);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var rawVehicles = await Api.GetAllVehiclesPaging(offset, limit);
                    // An empty page logs a warning and returns an empty array without mapping. The
                    // success callback still runs and logs a count of 0.
                    if (rawVehicles.Count == 0)
                    {
                        Logger.LogWarning("СКУД вернул пустой список транспортных средств для offset={Offset}, limit={Limit}.", offset, limit);
                        return Array.Empty<Vehicle>();
                    }

                    // The ?? [] fallback returns an empty collection if the mapper returns null
                    // instead of a list.
                    return Mapper.Map<IReadOnlyCollection<Vehicle>>(rawVehicles) ?? [];
                },
                "получении транспортных средств методом пагинации",
                () => Logger.LogInformation("Начало операции получения списка транспортных средств методом пагинации из СКУД."),
                vehicles =>
                {
                    var (count, form) = _vehicleGrammarService.GetCountAndForm(vehicles);
                    Logger.LogInformation("Получено {Count} {VehicleNotice} методом пагинации из СКУД.", count, form);
                });
        }

        /// <inheritdoc/>
        public async Task Archive(Vehicle vehicle, Department archiveDepartment, string? initiator = null)
        {
            // ValidateVehicle throws for a null vehicle or an id of zero or below. Because this
            // method is async, those exceptions end up in the returned task.
            ValidateVehicle(vehicle);
            ArgumentNullException.ThrowIfNull(archiveDepartment);
            // Any archive department id that is not greater than zero is rejected before the API
            // is touched.
            if (archiveDepartment.SigurId is not > 0)
            {
                Logger.LogWarning("Попытка архивирования транспортного средства в подразделение с невалидным идентификатором");
                throw new SigurIntegrationException("Некорректная запись архивного подразделения", new ArgumentOutOfRangeException(nameof(archiveDepartment.SigurId)));
            }

            // The masked plate is computed once here and shared by both log callbacks. The raw
            // plate is never formatted into a message.
            var masked = Mask(vehicle);
            // A null initiator is logged as a fixed placeholder text. Any other value is masked as
            // a full name first.
            var maskedInitiator = initiator is null ? "не указан" : _masker.MaskFullName(initiator);
            await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // Archiving is an ordinary update: the vehicle's DTO gets the archive
                    // department's id and name in place of its own and is sent back. The API reply
                    // is not read, and the non-generic wrapper overload is used.
                    var dto = Mapper.Map<VehicleDTO>(vehicle);
                    dto.DepartamentId = archiveDepartment.SigurId;
                    dto.DepartmentName = archiveDepartment.Name;
                    await Api.UpdateVehicle(dto);
                },
                $"архивировании транспортного средства (ID: {vehicle.SigurId})",
                () => Logger.LogInformation("Начало архивирования транспортного средства '{LpNumber}' (ID: {Id})", masked, vehicle.SigurId),
                () => Logger.LogInformation(
                    "Транспортное средство '{LpNumber}' (ID: {Id}) перемещено в архивное подразделение ID {DepId}. Инициатор: {Initiator}",
                    masked, vehicle.SigurId, archiveDepartment.SigurId, maskedInitiator));
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteVehicle(Vehicle vehicle)
        {
            // Validation runs before the wrapper, so an invalid vehicle never reaches the API.
            ValidateVehicle(vehicle);

            // The API's boolean is returned as is. A false result is only logged as unsuccessful
            // and is not turned into an exception.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.DeleteVehicle(Mapper.Map<VehicleDTO>(vehicle)),
                $"удалении транспортного средства (ID: {vehicle.SigurId})",
                () => Logger.LogInformation("Начало операции по удалению транспортного средства ID {Id}", vehicle.SigurId),
                deleted => Logger.LogInformation(
                    "Удаление транспортного средства ID {Id} завершено: {Status}.",
                    vehicle.SigurId,
                    deleted ? "успешно" : "неудачно"));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Vehicle>> DeleteVehicles(IEnumerable<Vehicle> vehicles)
        {
            // ValidVehicles drops nulls and ids of zero or below and keeps the first vehicle for
            // each SigurId. For example, ids 5, 0, 5, 7 give vehicles 5 and 7. A null collection
            // makes Where throw ArgumentNullException.
            var validVehicles = ValidVehicles(vehicles);
            if (validVehicles.Count == 0)
            {
                Logger.LogWarning("Нет валидных транспортных средств для удаления.");
                return [];
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // One bulk call is made. The count in the success log is taken from what the
                    // API returns, not from the request.
                    var deleted = await Api.DeleteVehicles(Mapper.Map<List<VehicleDTO>>(validVehicles));
                    return Mapper.Map<IEnumerable<Vehicle>>(deleted) ?? [];
                },
                "массовом удалении транспортных средств",
                () => Logger.LogInformation("Начало операции удаления списка транспортных средств ({Count})", validVehicles.Count),
                deleted =>
                {
                    var (count, form) = _vehicleGrammarService.GetCountAndForm(deleted);
                    Logger.LogInformation("Удалено {Count} {VehicleNotice}.", count, form);
                });
        }

        /// <inheritdoc/>
        public async Task<Vehicle> UpdateVehicle(Vehicle vehicle)
        {
            ValidateVehicle(vehicle);

            // The success message is written at Debug level and masks the plate of the vehicle
            // returned by the system, not the input.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => UpdateInSigur(vehicle),
                $"обновлении транспортного средства (ID: {vehicle.SigurId})",
                () => Logger.LogInformation("Обновление транспортного средства ID {Id}.", vehicle.SigurId),
                updated => Logger.LogDebug(
                    "Транспортное средство '{LpNumber}' (ID: {Id}) успешно обновлено.",
                    Mask(updated), updated.SigurId));
        }

        /// <summary>
        /// Обновляет транспортное средство в СКУД; пустой ответ СКУД — ошибка
        /// </summary>
        private async Task<Vehicle> UpdateInSigur(Vehicle vehicle)
        {
            // This method is shared by UpdateVehicle and UpdateVehicles. A null reply becomes a
            // SigurIntegrationException naming the vehicle id, which the wrapper logs and rethrows
            // unchanged.
            var updated = await Api.UpdateVehicle(Mapper.Map<VehicleDTO>(vehicle))
                          ?? throw new SigurIntegrationException(
                              $"СКУД не вернул обновлённое транспортное средство (ID: {vehicle.SigurId}).");
            return Mapper.Map<Vehicle>(updated);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Vehicle>> UpdateVehicles(IEnumerable<Vehicle> vehicles)
        {
            var validVehicles = ValidVehicles(vehicles);
            if (validVehicles.Count == 0)
            {
                Logger.LogWarning("Нет валидных транспортных средств для обновления.");
                return [];
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // В СКУД нет массового обновления транспортных средств: обновляем по одному
                    var updated = new List<Vehicle>();
                    // Updates run one at a time in order. The first failure stops the loop and the
                    // wrapper throws, so the caller gets no partial list. Updates sent before the
                    // failure have already been issued and are not undone here.
                    foreach (var vehicle in validVehicles)
                    {
                        updated.Add(await UpdateInSigur(vehicle));
                    }
                    return updated;
                },
                "массовом обновлении транспортных средств",
                () => Logger.LogInformation("Начало операции обновления транспортных средств"),
                updated =>
                {
                    var (count, form) = _vehicleGrammarService.GetCountAndForm(updated);
                    // The Debug message compares the number of vehicles returned with the number
                    // requested, so a shortfall shows in the log.
                    Logger.LogDebug("Обновлено {Count} {VehicleNotice} из {RequestedCount}.", count, form, validVehicles.Count);
                });
        }

        /// <inheritdoc/>
        public Task<Vehicle> CreateVehicle(VehicleBase vehicle, Department dep, IEnumerable<AdmissionDocument>? allowDox = null)
        {
            // This method is not async, so all the checks here throw directly from the call,
            // before any task exists.
            ArgumentNullException.ThrowIfNull(vehicle);
            ArgumentNullException.ThrowIfNull(dep);
            // A blank plate is logged as an error and rejected with SigurIntegrationException
            // wrapping ArgumentNullException.
            if (string.IsNullOrWhiteSpace(vehicle.lpNumber))
            {
                Logger.LogError("Госномер транспортного средства не задан. Создание отменено.");
                throw new SigurIntegrationException("Невалидный госномер транспортного средства", new ArgumentNullException(nameof(vehicle.lpNumber)));
            }
            // A department id of zero or below is rejected with SigurIntegrationException wrapping
            // ArgumentOutOfRangeException.
            if (dep.SigurId is not > 0)
            {
                Logger.LogWarning("Попытка создания транспортного средства с невалидным идентификатором подразделения");
                throw new SigurIntegrationException("Некорректная запись подразделения", new ArgumentOutOfRangeException(nameof(dep.SigurId)));
            }

            // The masked plate comes from the input vehicle. The creation log reuses it together
            // with the id assigned by the system.
            var masked = Mask(vehicle);
            // Each admission document becomes a DTO with Id taken from PatternId and Value copied.
            // A null argument gives an empty list, so the document count in the log is 0.
            var documents = allowDox?.Select(d => new AdmissionDocumentDTO { Id = d.PatternId, Value = d.Value }).ToList() ?? [];

            // ExecuteCreateEntityAsync turns a null reply into SigurIntegrationException. Because
            // null is passed for the message, that exception uses the default text built from the
            // entity name.
            return ExecuteCreateEntityAsync<VehicleDTO, Vehicle>(
                () => Api.CreateVehicle(Mapper.Map<VehicleDTOBase>(vehicle), Mapper.Map<DepartmentDTO>(dep), documents),
                "Транспортное средство",
                null,
                () => Logger.LogInformation(
                    "Начало создания транспортного средства '{LpNumber}' в подразделении ID {DepId}, документов допуска: {DocCount}",
                    masked, dep.SigurId, documents.Count),
                created => Logger.LogInformation(
                    "Создано транспортное средство '{LpNumber}' с ID '{Id}'",
                    masked, created.SigurId));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Vehicle>> CreateVehicles(IEnumerable<VehicleBase> vehicles)
        {
            // This check runs before filtering, because the filter and the later vehicles.Count()
            // both need a non-null source.
            ArgumentNullException.ThrowIfNull(vehicles);

            // Транспортные средства без госномера не создаём
            var validVehicles = vehicles.Where(v => !string.IsNullOrWhiteSpace(v?.lpNumber)).ToList();
            // Null entries and vehicles with a blank plate are filtered out just above. If none
            // remain, a warning is logged and an empty sequence is returned with no API call.
            if (validVehicles.Count == 0)
            {
                Logger.LogWarning("Нет валидных транспортных средств для создания (госномер не задан).");
                return [];
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // ToList materializes the reply once, so its Count can be checked and the same
                    // list can then be mapped.
                    var created = (await Api.CreateVehicles(Mapper.Map<List<VehicleDTOBase>>(validVehicles))).ToList();
                    // An empty reply is logged as a warning and returned as an empty sequence, not
                    // raised as an error.
                    if (created.Count == 0)
                    {
                        Logger.LogWarning("СКУД не вернул созданных транспортных средств. Запрошено: {Count}.", validVehicles.Count);
                        return [];
                    }

                    return Mapper.Map<IEnumerable<Vehicle>>(created) ?? [];
                },
                "массовом создании транспортных средств",
                () => Logger.LogInformation(
                    "Начало создания транспортных средств: {ValidCount} из {TotalCount} полученных.",
                    validVehicles.Count,
                    vehicles.Count()),
                created =>
                {
                    // The logged count is the number of vehicles the system reports as created. It
                    // can be compared with the valid count in the start log.
                    var (count, form) = _vehicleGrammarService.GetCountAndForm(created);
                    Logger.LogInformation("Успешно создано {Count} {VehicleNotice}.", count, form);
                });
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Vehicle>> GetAllVehicles()
        {
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The reply is materialized so that the emptiness check and the mapping read
                    // the same list.
                    var rawVehicles = (await Api.GetAllVehicles()).ToList();
                    if (rawVehicles.Count == 0)
                    {
                        // An empty list logs a warning and is returned as is. The success callback
                        // then logs a count of 0.
                        Logger.LogWarning("СКУД вернул пустой список транспортных средств.");
                        return [];
                    }

                    return Mapper.Map<IEnumerable<Vehicle>>(rawVehicles) ?? [];
                },
                "получении всех транспортных средств",
                () => Logger.LogInformation("Начало операции получения списка транспортных средств из СКУД."),
                vehicles =>
                {
                    var (count, form) = _vehicleGrammarService.GetCountAndForm(vehicles);
                    Logger.LogInformation("Получено {Count} {VehicleNotice} из СКУД.", count, form);
                });
        }

        /// <inheritdoc/>
        public async Task<Vehicle?> GetVehicleById(int vehicleId)
        {
            // GetVehicleById is async, so an invalid id surfaces as a faulted task rather than a
            // direct throw.
            ValidateSigurId(vehicleId, nameof(vehicleId));

            // A null DTO becomes a SigurIntegrationException with the not-found message. A missing
            // vehicle therefore surfaces as an exception rather than as null.
            return await GetEntityByIdAsync<VehicleDTO, Vehicle>(
                vehicleId,
                Api.GetVehicleById,
                "Транспортное средство не найдено в СКУД",
                () => Logger.LogInformation("Запрос получения транспортного средства по идентификатору {Id}", vehicleId),
                vehicle => Logger.LogInformation(
                    "Получено транспортное средство '{LpNumber}' по идентификатору {Id}",
                    Mask(vehicle),
                    vehicleId));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<PassCard>> DeleteVehiclePasses(Vehicle vehicle, IEnumerable<PassCard> vehCards)
        {
            ValidateVehicle(vehicle);
            // Cards are checked after the vehicle, so a null vehicle is reported first.
            ArgumentNullException.ThrowIfNull(vehCards);

            // Null cards and cards whose id is zero or below are dropped. If none remain, an empty
            // sequence is returned with no API call.
            var validCards = vehCards.Where(c => c?.SigurId > 0).ToList();
            if (validCards.Count == 0)
            {
                Logger.LogWarning("Нет валидных карт пропуска транспортного средства ID {Id} для удаления.", vehicle.SigurId);
                return [];
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var cardDtos = Mapper.Map<List<PassCardDTO>>(validCards);
                    // Every card DTO gets a holder that points at this vehicle, with type
                    // AUTO_OFFICIAL and the full vehicle DTO. All the cards are sent as belonging
                    // to the one vehicle.
                    foreach (var cardDto in cardDtos)
                    {
                        cardDto.CardHolder = new CardHolderDTO
                        {
                            HolderId = vehicle.SigurId,
                            Type = CardHolderTypes.AUTO_OFFICIAL,
                            Vehicle = Mapper.Map<VehicleDTO>(vehicle)
                        };
                    }

                    // All cards are removed in one call. The success log counts what the API
                    // returns as deleted.
                    var deleted = await Api.DeleteVehiclePasses(cardDtos);
                    return Mapper.Map<IEnumerable<PassCard>>(deleted) ?? [];
                },
                $"удалении карт пропуска транспортного средства (ID: {vehicle.SigurId})",
                () => Logger.LogInformation("Начало удаления карт пропуска ({Count}) транспортного средства ID {Id}", validCards.Count, vehicle.SigurId),
                deleted => Logger.LogInformation("Удалено карт пропуска транспортного средства ID {Id}: {Count}", vehicle.SigurId, deleted.Count()));
        }

        #region маршрутизация  OnGuard

        /// <inheritdoc/>
        public async Task<bool> GetVehiclesAccessrules(Vehicle vehicle)
        {
            ValidateVehicle(vehicle);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The rules come from the API for this single vehicle. The result is true when
                    // at least one rule is returned, and the count is logged inside the operation
                    // because no success callback is passed.
                    var rules = Mapper.Map<IEnumerable<AccessRule>>(await Api.GetAccessRulesForVehicleId(vehicle.SigurId)) ?? [];
                    var (count, form) = _accessRuleGrammarService.GetCountAndForm(rules);
                    Logger.LogInformation("Для транспортного средства ID {Id} получено {Count} {RuleNotice}.", vehicle.SigurId, count, form);
                    return count > 0;
                },
                $"получении правил доступа транспортного средства (ID: {vehicle.SigurId})",
                () => Logger.LogInformation("Начало проверки правил доступа транспортного средства ID {Id}", vehicle.SigurId));
        }

        /// <inheritdoc/>
        public async Task<bool> AssignVehiclesAccessrules(IEnumerable<Vehicle> vehicles)
        {
            // An empty result after filtering returns false, the same value as the no-rules case
            // below. Callers cannot tell the two apart from the result.
            var validVehicles = ValidVehicles(vehicles);
            if (validVehicles.Count == 0)
            {
                Logger.LogWarning("Нет валидных транспортных средств для назначения правил доступа.");
                return false;
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // This fetches every access rule in the system, not only those of these
                    // vehicles. An empty list logs a warning and returns false without assigning
                    // anything.
                    var rules = Mapper.Map<List<AccessRule>>(await Api.GetAllAccessRules()) ?? [];
                    if (rules.Count == 0)
                    {
                        Logger.LogWarning("СКУД не вернул правил доступа для назначения транспортным средствам.");
                        return false;
                    }

                    // One call assigns every rule to every vehicle. For example, 3 vehicles and 4
                    // rules send arrays of 3 vehicle ids and 4 rule ids.
                    await Api.SignAccessRulesByVehiclesIds(
                        validVehicles.Select(v => v.SigurId).ToArray(),
                        rules.Select(r => r.SigurId).ToArray());

                    var (ruleCount, ruleForm) = _accessRuleGrammarService.GetCountAndForm(rules);
                    var (vehicleCount, vehicleForm) = _vehicleGrammarService.GetCountAndForm(validVehicles);
                    Logger.LogInformation("Назначено {RuleCount} {RuleNotice}, обработано {VehicleCount} {VehicleNotice}.",
                        ruleCount, ruleForm, vehicleCount, vehicleForm);
                    return true;
                },
                "назначении правил доступа транспортным средствам",
                () => Logger.LogInformation("Начало назначения всех правил доступа транспортным средствам ({Count})", validVehicles.Count));
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteVehiclesAccessrules(IEnumerable<Vehicle> vehicles)
        {
            var validVehicles = ValidVehicles(vehicles);
            if (validVehicles.Count == 0)
            {
                Logger.LogWarning("Нет валидных транспортных средств для отписки от правил доступа.");
                return false;
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var rules = new List<AccessRule>();
                    // Each vehicle's rules are requested in turn, one API call per vehicle, and
                    // added to a single list.
                    foreach (var vehicle in validVehicles)
                    {
                        rules.AddRange(Mapper.Map<IEnumerable<AccessRule>>(await Api.GetAccessRulesForVehicleId(vehicle.SigurId)) ?? []);
                    }

                    // The rule ids of all the vehicles are merged and deduplicated. For example,
                    // vehicle A with rules 1 and 2 and vehicle B with rules 2 and 3 give ids 1, 2
                    // and 3.
                    var ruleIds = rules.Select(r => r.SigurId).Distinct().ToArray();
                    // If no vehicle has any rule, no unassign call is made and the method returns
                    // false.
                    if (ruleIds.Length == 0)
                    {
                        Logger.LogInformation("У транспортных средств нет правил доступа для отписки.");
                        return false;
                    }

                    // A single call sends all the vehicle ids with the whole merged rule set, so
                    // each vehicle is sent every collected rule id, not only its own.
                    await Api.UnsignAccessRuleFromVehicles(validVehicles.Select(v => v.SigurId).ToArray(), ruleIds);

                    // Rules are deduplicated by id again, so the logged count matches ruleIds; the
                    // example above logs 3.
                    var (count, form) = _accessRuleGrammarService.GetCountAndForm(rules.DistinctBy(r => r.SigurId));
                    Logger.LogInformation("Транспортные средства отписаны: снято {Count} {RuleNotice}.", count, form);
                    return true;
                },
                "отписке транспортных средств от правил доступа",
                () => Logger.LogInformation("Начало отписки транспортных средств ({Count}) от правил доступа", validVehicles.Count));
        }

        /// <inheritdoc/>
        public async Task<bool> GetVehiclesAccesspoints(IEnumerable<Vehicle> vehicle)
        {
            var validVehicles = ValidVehicles(vehicle);
            if (validVehicles.Count == 0)
            {
                Logger.LogWarning("Нет валидных транспортных средств для проверки точек доступа.");
                return false;
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // Vehicles are checked in order, and the loop stops at the first one without
                    // access points and returns false. Later vehicles are not queried, and true
                    // means every vehicle has at least one point.
                    foreach (var v in validVehicles)
                    {
                        if ((await Api.GetAccessPointsByVehicleId(v.SigurId)).Any())
                        {
                            continue;
                        }

                        Logger.LogInformation("У транспортного средства ID {Id} нет точек доступа.", v.SigurId);
                        return false;
                    }
                    return true;
                },
                "проверке точек доступа транспортных средств",
                () => Logger.LogInformation("Начало проверки точек доступа транспортных средств ({Count})", validVehicles.Count),
                all => Logger.LogInformation("Точки доступа есть у всех транспортных средств: {Result}", all ? "да" : "нет"));
        }

        /// <inheritdoc/>
        public async Task<bool> CreateVehiclesAccesspoints(IEnumerable<Vehicle> vehicles)
        {
            // Filtering happens before the wrapper, so an empty input returns false without
            // logging an operation start.
            var validVehicles = ValidVehicles(vehicles);
            if (validVehicles.Count == 0)
            {
                Logger.LogWarning("Нет валидных транспортных средств для привязки точек доступа.");
                return false;
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // Папки точек доступа не привязываем
                    var pointIds = (await Api.GetAccessPoints()).Where(p => !p.IsFolder).Select(p => p.Id).ToArray();
                    // Folders are excluded just above. If no actual points remain, a warning is
                    // logged and false is returned before any binding call.
                    if (pointIds.Length == 0)
                    {
                        Logger.LogWarning("СКУД не вернул точек доступа для привязки транспортным средствам.");
                        return false;
                    }

                    // Each vehicle is bound to the same full set of point ids, one call per
                    // vehicle. A failure part way leaves the earlier vehicles already bound.
                    foreach (var vehicle in validVehicles)
                    {
                        await Api.CreateBindingsForVehicle(vehicle.SigurId, pointIds);
                    }

                    // The count and word form are logged for the vehicles processed, next to the
                    // number of points bound.
                    var (count, form) = _vehicleGrammarService.GetCountAndForm(validVehicles);
                    Logger.LogInformation("Точки доступа ({PointCount}) привязаны, обработано {Count} {VehicleNotice}.", pointIds.Length, count, form);
                    return true;
                },
                "привязке точек доступа к транспортным средствам",
                () => Logger.LogInformation("Начало привязки всех точек доступа к транспортным средствам ({Count})", validVehicles.Count));
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteVehiclesAccesspoints(IEnumerable<Vehicle> vehicles)
        {
            var validVehicles = ValidVehicles(vehicles);
            if (validVehicles.Count == 0)
            {
                Logger.LogWarning("Нет валидных транспортных средств для отвязки точек доступа.");
                return false;
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The flag becomes true once any vehicle has points removed. A false result
                    // means no vehicle had any bindings.
                    var unbound = false;
                    foreach (var vehicle in validVehicles)
                    {
                        // The points currently bound to this vehicle are read first, so only
                        // existing bindings are sent for removal.
                        var pointIds = (await Api.GetAccessPointsByVehicleId(vehicle.SigurId)).Select(p => p.Id).ToArray();
                        // A vehicle with no bound points is skipped without a delete call.
                        if (pointIds.Length == 0)
                        {
                            continue;
                        }

                        // The unbinding is per vehicle. A failure here stops the loop, and points
                        // removed from earlier vehicles stay removed.
                        await Api.DeleteAccessPointsByVehicleId(vehicle.SigurId, pointIds);
                        Logger.LogDebug("От транспортного средства ID {Id} отвязано точек доступа: {Count}", vehicle.SigurId, pointIds.Length);
                        unbound = true;
                    }
                    return unbound;
                },
                "отвязке точек доступа от транспортных средств",
                () => Logger.LogInformation("Начало отвязки точек доступа от транспортных средств ({Count})", validVehicles.Count),
                unbound => Logger.LogInformation("Отвязка точек доступа от транспортных средств завершена: {Status}.", unbound ? "выполнена" : "привязок не было"));
        }

        #endregion маршрутизация SIGUR

        /// <summary>
        /// A null plate is replaced with a fixed placeholder before masking, so the masker always
        /// receives a non-null string.
        /// </summary>
        private string Mask(VehicleBase vehicle) => _masker.MaskLicensePlate(vehicle.lpNumber ?? "<без номера>");

        /// <summary>
        /// Транспортные средства с идентификатором СКУД, без повторов
        /// </summary>
        private static List<Vehicle> ValidVehicles(IEnumerable<Vehicle> vehicles) =>
            vehicles.Where(v => v?.SigurId > 0).DistinctBy(v => v.SigurId).ToList();

        /// <summary>
        /// Both checks run outside the wrapper. A null vehicle gives ArgumentNullException, and an
        /// id of zero or below gives the SigurIntegrationException thrown by ValidateSigurId.
        /// </summary>
        private void ValidateVehicle(Vehicle vehicle)
        {
            ArgumentNullException.ThrowIfNull(vehicle);
            ValidateSigurId(vehicle.SigurId, nameof(vehicle.SigurId));
        }
    }
}
