/*
 * Implements pass-card operations against the Sigur API. These cover creating, reading, paging,
 * updating validity periods, blocking, deleting and linking cards to employees or vehicles, plus
 * guest passes and a holder's access points and rules. Each public method validates its arguments
 * before any API call, throwing ArgumentNullException for null cards or entities and
 * SigurIntegrationException for other bad input. It then hands its work to the base helper
 * ExecuteWithLoggingAndExceptionHandlingAsync, along with an operation description and optional
 * start and success logging callbacks. Inside that work, domain models become DTOs through
 * AutoMapper or the local Create*Dto builders, go to the API, and the responses are mapped back.
 * Employee names, licence plates and card codes pass through the masker before they are written to
 * log messages, and returned lists are counted through the grammar service for log text.
 */
using Syberia.Integration.Sigur.API.DTO.Base;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;
using Syberia.Integration.Sigur.Application.Enums;
using Syberia.Integration.Sigur.Application.Services.Helpers;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using AutoMapper;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Syberia.Integration.Sigur.Application.Services
{
    /// <summary>
    /// Primary constructor: api, mapper and logger are forwarded to SigurIntegrationServiceBase,
    /// which is where the Api, Mapper and Logger members used below come from; the other two
    /// dependencies are captured in the fields that follow.
    /// </summary>
    internal sealed class PassCardService(
        ISigurApiService api,
        IMapper mapper,
        ILogger<PassCardService> logger,
        ISensitiveDataMasker masker,
        IAccessCardGrammarService accessCardGrammarService) : SigurIntegrationServiceBase(api, mapper, logger), IPassCardService
    {
        /// <summary>
        /// Masks employee names, licence plates and card codes before they reach log messages and
        /// operation descriptions.
        /// </summary>
        private readonly ISensitiveDataMasker _masker = masker;
        /// <summary>
        /// Supplies the (count, form) pair used to phrase the number of returned cards in log
        /// messages.
        /// </summary>
        private readonly IAccessCardGrammarService _accessCardGrammarService = accessCardGrammarService;

        /// <summary>
        /// Links a card to an employee in Sigur. Both arguments are validated first, and a card
        /// that already has an employee holder is rejected with a logged warning before any API
        /// call.
        /// </summary>
        public async Task TryAssociationByEmployee(PassCard passCard, Employee employee)
        {
            ValidatePassCardForOperation(passCard);
            ValidateEntityWithSigurId(employee, nameof(employee));

            var masked = _masker.MaskFullName(employee.Name);
            // Only an existing employee holder blocks this call; a card currently held by a
            // vehicle passes the check.
            if (passCard.CardHolder?.Employee is { } existing)
            {
                Logger.LogWarning("Карта пропуска {PassCardId} уже привязана к сотруднику '{Name}' (ID: {EmployeeId}).",
                    passCard.SigurId, masked, existing.SigurId);
                throw new SigurIntegrationException("Карта уже привязана к сотруднику",
                    new ArgumentException($"Карта уже привязана к сотруднику с ID {existing.SigurId}.", nameof(existing.SigurId)));
            }

            await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The request is assembled by hand: CreatePassCardDto carries the card fields,
                    // the employee holder DTO is attached afterwards, and the result is sent as a
                    // one-element batch.
                    var holderDto = CreateCardHolderDto(employee);
                    var dto = CreatePassCardDto(passCard);
                    dto.CardHolder = holderDto;
                    await Api.AssociationCardsByEmployee([dto]);
                },
                $"привязке карты пропуска (ID: {passCard.SigurId}) к сотруднику (ID: {employee.SigurId})",
                () => Logger.LogInformation("Начало привязки карты пропуска {PassCardId} к сотруднику {EmployeeId}", passCard.SigurId, employee.SigurId),
                () => Logger.LogInformation("Карта пропуска {PassCardId} успешно привязана к сотруднику ID {EmployeeId} {EmpName}",
                                            passCard.SigurId, employee.SigurId, masked));
        }

        /// <summary>
        /// Vehicle counterpart of the employee association, with the same order of validation,
        /// duplicate check and one-element batch.
        /// </summary>
        public async Task TryAssociationByVehicle(PassCard passCard, Vehicle vehicle)
        {
            ValidatePassCardForOperation(passCard);
            ValidateEntityWithSigurId(vehicle, nameof(vehicle));
            var masked = _masker.MaskLicensePlate(vehicle.lpNumber);
            // Mirrors the employee check: only an existing vehicle holder blocks the call, an
            // employee holder does not.
            if (passCard.CardHolder?.Vehicle is { } existing)
            {
                Logger.LogWarning("Карта пропуска {PassCardId} уже привязана к ТС '{LpNumber}' (ID: {VehicleId}).",
                    passCard.SigurId, masked, existing.SigurId);
                throw new SigurIntegrationException("Карта уже привязана к транспортному средству",
                    new ArgumentException($"Карта уже привязана к транспортному средству с госномером {vehicle.lpNumber}.", nameof(vehicle.lpNumber)));
            }

            await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var holderDto = CreateCardHolderDto(vehicle);
                    var dto = CreatePassCardDto(passCard);
                    dto.CardHolder = holderDto;
                    await Api.AssociationCardsByVehicles([dto]);
                },
                $"привязке карты пропуска (ID: {passCard.SigurId}) к ТС (ID: {vehicle.SigurId})",
                () => Logger.LogInformation("Начало привязки карты пропуска {PassCardId} к транспортному средству {VehicleId}", passCard.SigurId, vehicle.SigurId),
                () => Logger.LogInformation("Карта пропуска {PassCardId} успешно привязана к транспортному средству {VehicleId}", passCard.SigurId, vehicle.SigurId));
        }

        /// <summary>
        /// Reads one page of cards. The offset must be non-negative, and the limit is forced into
        /// the range 1 to 3000 before the API is called.
        /// </summary>
        public async Task<IEnumerable<PassCard>> GetAllPassCardsPaging(int offset, int limit)
        {
            // A negative offset is rejected outright while a bad limit is replaced below; offset 0
            // is accepted.
            if (offset < 0)
            {
                Logger.LogWarning("Попытка получения списка пропусков через метод пагинации: значение старта позиции обязано быть положительным числом");
                throw new SigurIntegrationException("Неверный формат начала отчета", new ArgumentOutOfRangeException(nameof(offset)));
            }

            // Out-of-range limits are replaced rather than rejected: limit 0 or 5000 both become
            // 3000, while limit 200 is kept.
            if (limit <= 0 || limit > 3000)
            {
                Logger.LogDebug("Limit вне допустимого диапазона [1–3000]: {ProvidedLimit}. Установлено значение по умолчанию: 3000.", limit);
                limit = 3000;
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The stopwatch brackets only the API call, so the logged time excludes
                    // mapping and counting.
                    var stopwatch = Stopwatch.StartNew();
                    IEnumerable<PassCardDTO> rawPasses = await Api.GetAllPassCardsPaging(offset, limit);
                    stopwatch.Stop();

                    // An empty page returns an empty sequence before mapping, without the count
                    // and timing logs.
                    if (!rawPasses.Any())
                    {
                        Logger.LogDebug("СКУД вернул пустой список карт пропуска для offset={Offset}, limit={Limit}.", offset, limit);
                        return [];
                    }

                    var mapped = Mapper.Map<IEnumerable<PassCard>>(rawPasses);

                    var (count, form) = _accessCardGrammarService.GetCountAndForm(mapped);

                    Logger.LogDebug("Получение списка карт доступа выполнено за {workTime} мсек. Получено {PassCount} {PassNotice}", stopwatch.ElapsedMilliseconds, count, form);

                    Logger.LogInformation("Операция завершилась успешно. Получено {Count} {PassNotice} методом пагинации из СКУД.", count, form);

                    // Falls back to an empty sequence if the mapper yields null.
                    return mapped ?? [];
                },
                "получении всех карт пропуска методом пагинации",
                () => Logger.LogInformation("Начало операции получения всех пропусков методом пагинации из СКУД."));
        }

        /// <summary>
        /// Creates a card from a base model. Only FormattedCodeKey is checked here: a null, empty
        /// or whitespace code throws before any API call. The API response, not the input, is
        /// mapped and returned, so the result carries the SigurId the API reports.
        /// </summary>
        public async Task<PassCard> CreatePassCard(PassCardBase passCard)
        {
            if (string.IsNullOrWhiteSpace(passCard.FormattedCodeKey))
            {
                Logger.LogWarning("Попытка создания пропуска с невалидными данными: отсутствует код карты.");
                throw new SigurIntegrationException("Некорректный формат кода карты", new ArgumentNullException(nameof(passCard.FormattedCodeKey)));
            }

            // The code key is masked once and reused in the success log, the start callback and
            // the operation description.
            var masked = _masker.MaskFullName(passCard.FormattedCodeKey);
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    PassCardDTOBase rawPass = Mapper.Map<PassCardDTOBase>(passCard);
                    var created = await Api.CreatePassCard(rawPass);
                    var card = Mapper.Map<PassCard>(created);
                    Logger.LogInformation("Карта пропуска с кодом '{Code}' создана в СКУД с ID {Id}.", masked, card.SigurId);
                    return card;
                },
                $"создании карты пропуска по коду '{masked}'",
                () => Logger.LogInformation("Начало создания карты пропуска с кодом '{Code}'", masked));
        }

        /// <summary>
        /// Deletes only cards that are non-null, have SigurId &gt; 0 and are held by an employee.
        /// Other cards are dropped without notice, and if none remain an exception is thrown
        /// without calling the API. Example: of [card 5 with employee, card 0 with employee, card 7
        /// with vehicle], only card 5 is sent. The result is what the API reports as deleted, not
        /// the input list.
        /// </summary>
        public async Task<IEnumerable<PassCard>> DeleteEmployeePassCards(IEnumerable<PassCard> passCards)
        {
            // ToList fixes the filtered set, so the emptiness check and the mapping see the same
            // items and the source is enumerated once.
            var valid = passCards.Where(p => p is not null && p.SigurId > 0 && p.CardHolder?.Employee is not null).ToList();
            if (!valid.Any())
            {
                throw new SigurIntegrationException("Отсутствуют корректные карты пропуска сотрудников для удаления.");
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var dtoList = Mapper.Map<List<PassCardDTO>>(valid);

                    IEnumerable<PassCardDTO> deletedRaw = await Api.DelelePassCardsByEmployee(dtoList);

                    var mapped = Mapper.Map<IEnumerable<PassCard>>(deletedRaw);

                    var (count, form) = _accessCardGrammarService.GetCountAndForm(mapped);
                    Logger.LogInformation("Операция завершена успешно. Удалено {Count} {PassNotice} сотрудников.", count, form);
                    return mapped ?? [];
                },
                "удалении карт пропуска сотрудников",
                () => Logger.LogInformation("Начало операции по удалению списка пропусков"));
        }

        /// <summary>
        /// Unlike the paging method, this one tolerates a null API result: the count falls back to
        /// 0 and the null-or-empty check returns an empty sequence.
        /// </summary>
        public async Task<IEnumerable<PassCard>> GetAllPassCards()
        {
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var stopwatch = Stopwatch.StartNew();

                    var rawPasses = await Api.GetAllPassCard();
                    stopwatch.Stop();
                    var elapsedMs = stopwatch.ElapsedMilliseconds;
                    // The count is taken before the emptiness check, so the debug log with count
                    // and duration is written even for an empty or null result.
                    var countProcessed = rawPasses?.Count() ?? 0;
                    Logger.LogDebug("Запрос карт пропуска завершён. Получено записей: {Count}, Время выполнения: {DurationMs} мс.", countProcessed, elapsedMs);

                    if (rawPasses?.Any() != true)
                    {
                        Logger.LogDebug("СКУД вернул пустой список карт пропуска.");
                        return [];
                    }

                    var mapped = Mapper.Map<IEnumerable<PassCard>>(rawPasses);
                    var (count, form) = _accessCardGrammarService.GetCountAndForm(mapped);
                    Logger.LogInformation("Операция получения карт доступа завершилась успешно. Получено {Count} {PassNotice} из СКУД.", count, form);
                    return mapped ?? [];
                },
                "получении всех карт пропуска",
                () => Logger.LogInformation("Начало операции получения всех пропусков из СКУД."));
        }

        /// <summary>
        /// Only the employee's SigurId is sent, as a bare EmployeeDTO with Id set rather than a
        /// mapped copy of the employee; no start or success callbacks are passed.
        /// </summary>
        public async Task<IEnumerable<PassCard>> GetPassCardsByEmployee(Employee employee)
        {
            ValidateEntityWithSigurId(employee, nameof(employee));
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var empDto = new EmployeeDTO { Id = employee.SigurId };
                    // ToList materializes the response once so the Any check and the mapping do
                    // not enumerate it twice.
                    var rawPasses = (await Api.GetPassCardDtOsByEmployee(empDto)).ToList();
                    if (!rawPasses.Any())
                    {
                        Logger.LogInformation("Для сотрудника ID {Id} не найдено карт пропуска.", employee.SigurId);
                        return [];
                    }

                    var mapped = Mapper.Map<IEnumerable<PassCard>>(rawPasses);
                    var (count, form) = _accessCardGrammarService.GetCountAndForm(mapped);
                    Logger.LogInformation("Получено {Count} {CardNotice} для сотрудника ID {Id}.", count, form, employee.SigurId);
                    return mapped ?? [];
                },
                $"получении карт пропуска для сотрудника (ID: {employee.SigurId})");
        }

        /// <summary>
        /// Unlike the employee lookup, the whole vehicle is mapped to VehicleDTO, and there is no
        /// early return on an empty result: it is mapped, counted and logged like any other.
        /// </summary>
        public async Task<IEnumerable<PassCard>> GetPassCardsByVehicle(Vehicle vehicle)
        {
            ValidateEntityWithSigurId(vehicle, nameof(vehicle));
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var dtoVehicle = Mapper.Map<VehicleDTO>(vehicle);
                    var rawPasses = await Api.GetPassCardDtOsByVehicle(dtoVehicle);

                    // A null mapping result falls back to an empty sequence before it is counted.
                    var mapped = Mapper.Map<IEnumerable<PassCard>>(rawPasses) ?? [];
                    var (count, form) = _accessCardGrammarService.GetCountAndForm(mapped);
                    Logger.LogInformation("Получено {Count} {CardNotice} для ТС ID {Id}.", count, form, vehicle.SigurId);
                    return mapped;
                },
                $"получении карт пропуска для ТС (ID: {vehicle.SigurId})");
        }

        /// <summary>
        /// Blocks a card by shortening its validity, sending the mapped DTO through UpdateTime
        /// rather than setting a separate flag.
        /// </summary>
        public async Task BlockPassCardNow(PassCard passCard)
        {
            ValidatePassCardForOperation(passCard);

            await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var dto = Mapper.Map<PassCardDTO>(passCard);
                    // Only a card that is still valid has its end date moved to the current UTC
                    // time. An already expired card keeps whatever end date the mapper produced.
                    // Example: expiry tomorrow gives EndDate = now; expiry yesterday leaves it
                    // unchanged.
                    if (passCard.ExpirationDate > DateTime.UtcNow)
                    {
                        dto.EndDate = DateTime.UtcNow;
                    }
                    await Api.UpdateTime([dto]);
                },
                $"блокировке карты пропуска (ID: {passCard.SigurId})",
                () => Logger.LogInformation("Начало блокировки карты пропуска {PassId}", passCard.SigurId),
                () => Logger.LogInformation("Карта пропуска {PassId} успешно заблокирована", passCard.SigurId));
        }

        /// <summary>
        /// Delegates to the base GetEntityByIdAsync with the API getter, a not-found message, and
        /// start and success log callbacks; the result type is nullable.
        /// </summary>
        public Task<PassCard?> TryGetPassCardById(int id) => GetEntityByIdAsync<PassCardDTO, PassCard>(
                id,
                Api.GetPassCardById,
                "Карта доступа не найдена в СКУД.",
                () => Logger.LogInformation("Получение записи пропуска по идентификатору"),
                result => Logger.LogInformation("Карта пропуска с ID {Id} получена из СКУД.", id));

        /// <summary>
        /// Runs two validation stages before the API: first the common id check, then
        /// PassCardServiceHelper.ValidatePassCardForTimeUpdate, whose error text becomes both the
        /// warning and the exception message.
        /// </summary>
        public async Task UpdateTimePassCard(PassCard passCard)
        {
            ValidatePassCardForOperation(passCard);
            if (!PassCardServiceHelper.ValidatePassCardForTimeUpdate(passCard, Logger, out string err))
            {
                Logger.LogWarning("Карта доступа не прошла проверку: {Error}", err);
                throw new SigurIntegrationException(err);
            }

            await ExecuteWithLoggingAndExceptionHandlingAsync(
                    async () =>
                    {
                        // The holder type depends only on the holder's contents: any vehicle makes
                        // it AUTO_OFFICIAL, otherwise EMP, including a holder with neither.
                        var holderType = passCard.CardHolder?.Vehicle is not null ? CardHolderTypes.AUTO_OFFICIAL : CardHolderTypes.EMP;
                        var dto = CreatePassCardDto(passCard);
                        // Only HolderId and Type are sent for the holder; employee or vehicle
                        // details are not attached, unlike in the association methods.
                        dto.CardHolder = new CardHolderDTO { HolderId = passCard.CardHolder!.SigurId, Type = holderType };

                        await Api.UpdateTime([dto]);
                    },
                    $"обновлении срока действия карты пропуска (ID: {passCard.SigurId})",
                    onSuccess: () => Logger.LogInformation("Срок действия карты пропуска ID '{PassId}' успешно обновлён.", passCard.SigurId));
        }

        /// <summary>
        /// Invalid cards are filtered out rather than failing the batch, and an exception is thrown
        /// only when none remain. A card passes when its code key is not blank, its holder exists
        /// with SigurId &gt; 0 (a null holder makes the lifted comparison false), and
        /// IsValidPassCard accepts its dates. Example: of three cards, one with a blank key and one
        /// with StartDate = DateTime.MinValue, only the third is sent.
        /// </summary>
        public async Task UpdateTimePassCards(IEnumerable<PassCard> passCards)
        {
            var valid = passCards
                .Where(p => !string.IsNullOrWhiteSpace(p.FormattedCodeKey)
                            && p.CardHolder?.SigurId > 0)
                .Where(p => IsValidPassCard(p, out _)).ToList();
            if (!valid.Any())
            {
                Logger.LogWarning("Нет валидных карт пропуска для обновления.");
                throw new SigurIntegrationException("Отсутствуют корректные записи для обновления");
            }

            // The success message reports valid.Count, the number of cards sent, not the number
            // supplied.
            await ExecuteWithLoggingAndExceptionHandlingAsync(
                    async () =>
                    {
                        // DTOs are built inline with the same card fields as CreatePassCardDto,
                        // plus a holder carrying only HolderId and Type; all of them go in one
                        // UpdateTime call.
                        var dtos = valid.Select(p =>
                        {
                            var holderType = p.CardHolder?.Vehicle is not null ? CardHolderTypes.AUTO_OFFICIAL : CardHolderTypes.EMP;
                            return new PassCardDTO
                            {
                                Id = p.SigurId,
                                StartDate = p.StartDate,
                                EndDate = p.ExpirationDate,
                                FormatString = p.FormatType.ToString(),
                                FormattedValue = p.FormattedCodeKey,
                                Value = p.FormattedCodeKey,
                                IsGuest = p.IsGuest,
                                CardHolder = new CardHolderDTO
                                {
                                    HolderId = p.CardHolder!.SigurId,
                                    Type = holderType
                                }
                            };
                        }).ToList();

                        await Api.UpdateTime(dtos);
                    },
                    "массовом обновлении срока действия карт пропуска",
                    onSuccess: () => Logger.LogInformation("Срок действия {Count} карт пропуска успешно обновлён.", valid.Count));
        }

        /// <summary>
        /// Sends the full AutoMapper-produced DTO and returns the card mapped from the API's reply,
        /// so the returned instance reflects the API response rather than the input.
        /// </summary>
        public async Task<PassCard> UpdatePassCard(PassCard passCard)
        {
            ValidatePassCardForOperation(passCard);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var dto = Mapper.Map<PassCardDTO>(passCard);
                    var updated = await Api.UpdatePassCard(dto);

                    var card = Mapper.Map<PassCard>(updated);
                    Logger.LogInformation("Карта пропуска ID '{Id}' успешно обновлена.", card.SigurId);
                    return card;
                },
                $"обновлении карты пропуска (ID: {passCard.SigurId})");
        }

        /// <summary>
        /// Refuses any card that still has a holder object, even one with no employee or vehicle,
        /// so the holder must be unlinked first. The API's boolean is logged as success or failure
        /// and returned, not turned into an exception.
        /// </summary>
        public async Task<bool> DeletePassCard(PassCard passCard)
        {
            ValidatePassCardForOperation(passCard);

            if (passCard.CardHolder is not null)
            {
                throw new SigurIntegrationException("Запись карты имеет владельца. Отвяжите владельца перед удалением.");
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var dto = Mapper.Map<PassCardDTO>(passCard);
                    var deleted = await Api.DeletePassCard(dto);
                    Logger.LogInformation("Удаление карты пропуска ID {Id} завершено: {Status}.", passCard.SigurId, deleted ? "успешно" : "неудачно");
                    return deleted;
                },
                $"удалении карты пропуска (ID: {passCard.SigurId})");
        }

        /// <summary>
        /// Only a blank code key throws. A search that finds nothing logs a warning and returns an
        /// empty sequence. The raw code goes to the API, while the logs and the operation
        /// description get the masked form.
        /// </summary>
        public async Task<IEnumerable<PassCard>> TryGetPassCardsByCodeKey(string codeKey)
        {
            if (string.IsNullOrWhiteSpace(codeKey))
            {
                Logger.LogWarning("Попытка поиска карт доступа по коду карты: пустое значение кода карты");
                throw new SigurIntegrationException("Некорректный формат кода карты", new ArgumentNullException(nameof(codeKey)));
            }

            var masked = _masker.MaskFullName(codeKey);
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var rawPasses = (await Api.TryGetPassCardDtOsByCodeKey(codeKey)).ToList();
                    if (!rawPasses.Any())
                    {
                        Logger.LogWarning("Карты пропуска с кодом '{Code}' не найдены в СКУД.", masked);
                        return [];
                    }

                    var mapped = Mapper.Map<IEnumerable<PassCard>>(rawPasses) ?? [];
                    var (count, form) = _accessCardGrammarService.GetCountAndForm(mapped);
                    Logger.LogInformation("Найдено {Count} {PassNotice} с кодом '{Code}'.", count, form, masked);
                    return mapped;
                },
                $"поиске карт пропуска по коду '{masked}'");
        }

        /// <summary>
        /// Works in two phases: the card is created from the base model, then a holder-specific
        /// routine links it, sets its dates, moves the holder into the guest department and
        /// re-reads the card for the result.
        /// </summary>
        public async Task<PassCard> CreateGuestPass(Department guestDepartment, PassCardBase guestPassCard)
        {
            ValidateInput(guestDepartment, guestPassCard);

            // Marks the caller's object as a guest before mapping, so the flag is part of the
            // create request; the caller's instance stays changed afterwards.
            guestPassCard.IsGuest = true;
            // GetMaskedInfo also acts as validation: a holder with neither an employee nor a
            // vehicle throws here, before the card is created in Sigur.
            var maskedInfo = GetMaskedInfo(guestPassCard);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    var dtoGuest = Mapper.Map<PassCardDTOBase>(guestPassCard);
                    var createdRawPassDto = await Api.CreatePassCard(dtoGuest);

                    // An employee holder takes precedence, so a holder with both an employee and a
                    // vehicle goes down the employee path.
                    if (guestPassCard?.CardHolder?.Employee is not null) return await ProcessEmployeePassAsync(createdRawPassDto, guestPassCard, guestDepartment);
                    if (guestPassCard?.CardHolder?.Vehicle is not null) return await ProcessVehiclePassAsync(createdRawPassDto, guestPassCard, guestDepartment);

                    throw new SigurIntegrationException("Пустой держатель карты", new InvalidOperationException("Недопустимое состояние CardHolder"));
                },
                $"создании гостевого пропуска для '{maskedInfo}'",
                () => Logger.LogInformation("Начало создания гостевого пропуска для '{MaskedInfo}'", maskedInfo),
                _ => Logger.LogInformation("Успешно создан гостевой пропуск для '{MaskedInfo}'", maskedInfo));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<AccessPoint>> GetAccessPoints(PassCard passCard)
        {
            // ValidateCardHolder throws unless the card passes the id check and has a holder with
            // SigurId > 0.
            var holder = ValidateCardHolder(passCard);
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // Access points are read for the holder, not the card: a holder with a vehicle
                    // is queried by vehicle id and any other holder by employee id, both using
                    // holder.SigurId.
                    var rawPoints = holder.Vehicle is not null
                        ? await Api.GetAccessPointsByVehicleId(holder.SigurId)
                        : await Api.GetAccessPointsByEmployeeId(holder.SigurId);
                    return Mapper.Map<IEnumerable<AccessPoint>>(rawPoints) ?? [];
                },
                $"получении точек доступа карты пропуска (ID: {passCard.SigurId})",
                () => Logger.LogInformation("Начало получения точек доступа владельца карты пропуска {PassId}", passCard.SigurId),
                points => Logger.LogInformation("Для карты пропуска {PassId} получено точек доступа: {Count}", passCard.SigurId, points.Count()));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<AccessRule>> GetAccessRules(PassCard passCard)
        {
            var holder = ValidateCardHolder(passCard);
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // Uses the same routing as access points: vehicle holders go to the vehicle
                    // endpoint, all others to the employee endpoint.
                    var rawRules = holder.Vehicle is not null
                        ? await Api.GetAccessRulesForVehicleId(holder.SigurId)
                        : await Api.GetAccessRulesForEmployeeId(holder.SigurId);
                    return Mapper.Map<IEnumerable<AccessRule>>(rawRules) ?? [];
                },
                $"получении правил доступа карты пропуска (ID: {passCard.SigurId})",
                () => Logger.LogInformation("Начало получения правил доступа владельца карты пропуска {PassId}", passCard.SigurId),
                rules => Logger.LogInformation("Для карты пропуска {PassId} получено правил доступа: {Count}", passCard.SigurId, rules.Count()));
        }

        /// <summary>
        /// Combines the card id check with a holder check and returns the holder, so callers need
        /// no null handling afterwards. A missing holder and a holder with SigurId of 0 or less
        /// throw the same exception.
        /// </summary>
        private CardHolder ValidateCardHolder(PassCard passCard)
        {
            ValidatePassCardForOperation(passCard);
            if (passCard.CardHolder is { SigurId: > 0 } holder)
            {
                return holder;
            }

            Logger.LogWarning("У карты пропуска {PassId} нет владельца", passCard.SigurId);
            throw new SigurIntegrationException("Отсутствует держатель карты", new ArgumentNullException(nameof(passCard.CardHolder)));
        }

        /// <summary>
        /// Checks the department id (must be &gt; 0) first, then that the card has a holder; the
        /// holder's contents are checked later by GetMaskedInfo.
        /// </summary>
        private void ValidateInput(Department guestDepartment, PassCardBase guestPassCard)
        {
            if (guestDepartment.SigurId <= 0)
            {
                Logger.LogWarning("Попытка создания гостевого пропуска с невалидным идентификатором департамента");
                throw new SigurIntegrationException("Некорректная запись подразделения", new ArgumentOutOfRangeException(nameof(guestDepartment.SigurId)));
            }

            if (guestPassCard?.CardHolder is not null) return;

            Logger.LogWarning("Попытка создания гостевого пропуска без указания держателя карты");
            throw new SigurIntegrationException("Отсутствует держатель карты", new ArgumentNullException(nameof(guestPassCard.CardHolder)));
        }

        /// <summary>
        /// Returns the masked label for logs, using the employee name first and otherwise the
        /// licence plate; a vehicle with a null plate passes a placeholder string to the masker
        /// instead.
        /// </summary>
        private string GetMaskedInfo(PassCardBase guestPassCard)
        {
            if (guestPassCard.CardHolder.Employee is not null) return _masker.MaskFullName(guestPassCard.CardHolder.Employee.Name);
            if (guestPassCard.CardHolder.Vehicle is not null) return _masker.MaskLicensePlate(guestPassCard.CardHolder.Vehicle.lpNumber ?? "<без номера>");

            Logger.LogWarning("Попытка создания гостевого пропуска без сотрудника и без транспортного средства");
            throw new SigurIntegrationException("Держатель карты не содержит ни сотрудника, ни транспортного средства", new InvalidOperationException("Недопустимое состояние CardHolder"));
        }

        /// <summary>
        /// Finishes an employee guest pass in a fixed order. It fetches the employee by holder
        /// SigurId, attaches it to the created card and associates them, then re-reads the card and
        /// sets its start and end dates via UpdateTime. Finally it moves the employee into the
        /// guest department and re-reads the card for the result. The dates are applied to the DTO
        /// re-read after association, so the time update starts from the card state Sigur holds
        /// after linking.
        /// </summary>
        private async Task<PassCard> ProcessEmployeePassAsync(PassCardDTO createdRawPassDto, PassCardBase guestPassCard, Department guestDepartment)
        {
            try
            {
                var empById = await Api.GetEmployeeById(guestPassCard.CardHolder.SigurId);

                createdRawPassDto.CardHolder = new CardHolderDTO
                {
                    Employee = empById,
                    HolderId = empById.Id
                };

                // FormatString comes from the input model rather than from the create response.
                createdRawPassDto.FormatString = guestPassCard.FormatType.ToString();

                await Api.AssociationCardsByEmployee([createdRawPassDto]);

                var freshPassDto = await Api.GetPassCardById(createdRawPassDto.Id);
                freshPassDto.StartDate = guestPassCard.StartDate;
                freshPassDto.EndDate = guestPassCard.ExpirationDate;

                await Api.UpdateTime([freshPassDto]);

                // Both the department id and the department name are overwritten on the fetched
                // employee, which is then saved whole via UpdateEmployee.
                empById.DepartmentId = guestDepartment.SigurId;
                empById.DepartmentName = guestDepartment.Name;

                await Api.UpdateEmployee(empById);

                var updatedPassDto = await Api.GetPassCardById(createdRawPassDto.Id);
                return Mapper.Map<PassCard>(updatedPassDto);
            }
            catch (Exception ex)
            {
                // Any failure is logged and wrapped in SigurIntegrationException; steps already
                // completed in Sigur, including the card creation done by the caller, are not
                // undone here.
                Logger.LogError(ex, "Создание гостевого пропуска для сотрудника закончилось неудачно.");
                throw new SigurIntegrationException("Ошибка создания гостевого пропуска в СКУД", ex);
            }
        }

        /// <summary>
        /// Vehicle counterpart of the employee routine, with the same order of steps using the
        /// vehicle endpoints and the DepartamentId field.
        /// </summary>
        private async Task<PassCard> ProcessVehiclePassAsync(PassCardDTO createdRawPassDto, PassCardBase guestPassCard, Department guestDepartment)
        {
            try
            {
                var vehicleById = await Api.GetVehicleById(guestPassCard.CardHolder.SigurId);

                createdRawPassDto.CardHolder = new CardHolderDTO
                {
                    Vehicle = vehicleById,
                    HolderId = vehicleById.Id
                };

                createdRawPassDto.FormatString = guestPassCard.FormatType.ToString();

                await Api.AssociationCardsByVehicles([createdRawPassDto]);

                var freshPassDto = await Api.GetPassCardById(createdRawPassDto.Id);
                freshPassDto.StartDate = guestPassCard.StartDate;
                freshPassDto.EndDate = guestPassCard.ExpirationDate;

                await Api.UpdateTime([freshPassDto]);

                vehicleById.DepartamentId = guestDepartment.SigurId;
                vehicleById.DepartmentName = guestDepartment.Name;

                await Api.UpdateVehicle(vehicleById);

                var updatedPassDto = await Api.GetPassCardById(createdRawPassDto.Id);
                return Mapper.Map<PassCard>(updatedPassDto);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Создание гостевого пропуска для транспортного средства закончилось неудачно.");
                throw new SigurIntegrationException("Ошибка создания гостевого пропуска в СКУД", ex);
            }
        }

        /// <summary>
        /// A null card throws ArgumentNullException, and a SigurId of 0 or less throws
        /// SigurIntegrationException wrapping ArgumentOutOfRangeException. Example: SigurId 12
        /// returns, SigurId 0 throws.
        /// </summary>
        private static void ValidatePassCardForOperation(PassCard card)
        {
            ArgumentNullException.ThrowIfNull(card);

            if (card.SigurId > 0)
            {
                return;
            }

            throw new SigurIntegrationException("Некорректный идентификатор записи пропуска", new ArgumentOutOfRangeException(nameof(PassCard.SigurId)));
        }

        /// <summary>
        /// Accepts only Employee or Vehicle instances; any other type throws ArgumentException with
        /// paramName, whatever its id. Null throws before the type is examined, and a matching type
        /// with SigurId of 0 or less throws SigurIntegrationException.
        /// </summary>
        private static void ValidateEntityWithSigurId<T>(T entity, string paramName) where T : class
        {
            ArgumentNullException.ThrowIfNull(entity);

            int sigur = entity switch
            {
                Employee emp => emp.SigurId,
                Vehicle veh => veh.SigurId,
                _ => throw new ArgumentException("Поддерживаются только Employee и Vehicle", paramName)
            };

            if (sigur > 0)
            {
                return;
            }

            throw new SigurIntegrationException("Некорректный идентификатор записи ", new SigurIntegrationException("sigurId"));
        }

        /// <summary>
        /// Builds an employee holder DTO typed EMP, carrying both the holder id and an AutoMapper
        /// copy of the employee, as the employee association sends it.
        /// </summary>
        private CardHolderDTO CreateCardHolderDto(Employee employee) => new()
        {
            HolderId = employee.SigurId,
            Type = CardHolderTypes.EMP,
            Employee = Mapper.Map<EmployeeDTO>(employee)
        };

        /// <summary>
        /// Vehicle counterpart, typed AUTO_OFFICIAL, carrying the holder id and a mapped
        /// VehicleDTO.
        /// </summary>
        private CardHolderDTO CreateCardHolderDto(Vehicle vehicle) => new()
        {
            HolderId = vehicle.SigurId,
            Type = CardHolderTypes.AUTO_OFFICIAL,
            Vehicle = Mapper.Map<VehicleDTO>(vehicle)
        };

        /// <summary>
        /// Builds the card part of a request without a holder, which callers attach afterwards.
        /// Value and FormattedValue both receive FormattedCodeKey, and FormatString is the enum
        /// name produced by ToString.
        /// </summary>
        private PassCardDTO CreatePassCardDto(PassCard passCard) => new()
        {
            Id = passCard.SigurId,
            IsGuest = passCard.IsGuest,
            FormatString = passCard.FormatType.ToString(),
            Value = passCard.FormattedCodeKey,
            FormattedValue = passCard.FormattedCodeKey,
            StartDate = passCard.StartDate,
            EndDate = passCard.ExpirationDate
        };

        /// <summary>
        /// Checks, in order, the start date, the end date, holder presence and holder id, and
        /// returns the first failure's message; DateTime.MinValue counts as a missing date.
        /// Example: a card with both dates at MinValue reports the missing start date.
        /// UpdateTimePassCards discards the message.
        /// </summary>
        private static bool IsValidPassCard(PassCard passCard, out string validationError)
        {
            if (passCard.StartDate == DateTime.MinValue)
            {
                validationError = "Отсутствует дата начала";
                return false;
            }

            if (passCard.ExpirationDate == DateTime.MinValue)
            {
                validationError = "Отсутствует дата окончания";
                return false;
            }

            if (passCard.CardHolder is null)
            {
                validationError = "Отсутствует держатель карты";
                return false;
            }

            if (passCard.CardHolder.SigurId <= 0)
            {
                validationError = "Некорректный ID держателя карты";
                return false;
            }

            validationError = string.Empty;
            return true;
        }
    }
}
