/*
 * Provides the application-level position operations: create, read, search, update and delete.
 * Each method checks its input, maps domain positions to DTOs with AutoMapper, calls the access
 * control API through Api, and maps the replies back to Position. Every remote call runs inside
 * the base class's ExecuteWithLoggingAndExceptionHandlingAsync. That wrapper logs the start, the
 * success or the failure, rethrows integration, API and authentication exceptions unchanged, and
 * wraps any other exception in SigurIntegrationException. Input checks run before the wrapper, so
 * their exceptions skip its error log and reach the caller unwrapped. The bulk create, update and
 * delete methods drop invalid entries first, and if none remain they return an empty result
 * without calling the API.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Model;

using Microsoft.Extensions.Logging;

namespace Syberia.Integration.Sigur.Application.Services
{
    internal sealed class PositionsService(
        ISigurApiService api,
        IMapper mapper,
        ILogger<PositionsService> logger,
        IPositionGrammarService positionGrammarService
    ) : SigurIntegrationServiceBase(api, mapper, logger),
        IPositionsService
    {
        /// <summary>
        /// Used only by LogCount to pair a count with a word form in success messages.
        /// </summary>
        private readonly IPositionGrammarService _positionGrammarService = positionGrammarService;

        /// <inheritdoc/>
        public async Task<IEnumerable<Position>> CreatePositions(IEnumerable<PositionBase> positionTitles)
        {
            // This is an async method, so the ArgumentNullException is stored in the returned task
            // rather than thrown at the call.
            ArgumentNullException.ThrowIfNull(positionTitles);

            // Null entries and names that are null, empty or whitespace are dropped. ToList fixes
            // the result, so the filter runs once. For example, ["Engineer", " ", null] leaves one
            // valid position.
            var validPositions = positionTitles.Where(p => !string.IsNullOrWhiteSpace(p?.Name)).ToList();
            if (validPositions.Count == 0)
            {
                Logger.LogWarning("Нет валидных должностей для создания (имя не задано).");
                // Nothing valid is not an error: a warning is logged and an empty sequence is
                // returned with no API call.
                return [];
            }

            // The start log reports the valid count against a fresh Count() of the original input,
            // which includes the skipped entries. For example, 5 received with 2 blank names gives
            // 3 of 5.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // All valid positions go to the API in one bulk call. The returned DTOs, not
                    // the input, are mapped back and counted in the success log.
                    var created = await Api.CreateProfessions(Mapper.Map<List<PositionDTOBase>>(validPositions));
                    return Mapper.Map<List<Position>>(created);
                },
                "массовом создании должностей",
                () => Logger.LogInformation(
                    "Начало создания {ValidCount} должностей из {TotalCount} полученных.",
                    validPositions.Count,
                    positionTitles.Count()
                ),
                created => LogCount("Успешно создано {Count} {PositionNotice}.", created)
            );
        }

        /// <inheritdoc/>
        public Task<Position> CreatePosition(PositionBase position)
        {
            // This method is not async, so this check and the name check below throw directly from
            // the call, before any task exists.
            ArgumentNullException.ThrowIfNull(position);

            // A blank name is logged as an error and rejected with a SigurIntegrationException
            // that carries an inner ArgumentNullException. No API call is made.
            if (string.IsNullOrWhiteSpace(position.Name))
            {
                Logger.LogError("Имя должности не задано. Создание отменено.");
                throw new SigurIntegrationException("Невалидное наименование должности", new ArgumentNullException(nameof(position.Name)));
            }

            // Passing null for the not-created message makes a null API reply produce the default
            // message built from the entity name. The success log reads the name and id from the
            // created position, not from the input.
            return ExecuteCreateEntityAsync<PositionDto, Position>(
                () => Api.AddPosition(Mapper.Map<PositionDTOBase>(position)),
                "Должность",
                null,
                () => Logger.LogInformation("Начало создания должности '{PosName}'", position.Name),
                created => Logger.LogInformation("Создана должность '{PosName}' с ID {PosId}", created.Name, created.SigurId)
            );
        }

        /// <inheritdoc/>
        public Task<Position?> GetPositionById(int positionId)
        {
            // Ids of zero or below log a warning and throw SigurIntegrationException
            // synchronously, because this method is not async.
            ValidateSigurId(positionId, nameof(positionId));

            // A null DTO from the API becomes a SigurIntegrationException with the not-found
            // message. A missing position therefore surfaces as an exception, not as a null
            // result.
            return GetEntityByIdAsync<PositionDto, Position?>(
                positionId,
                Api.GetPositionById,
                "Должность не найдена в СКУД",
                () => Logger.LogInformation("Запрос получения должности по идентификатору {Id}", positionId),
                pos => Logger.LogInformation("Получена должность '{PosName}' по идентификатору {Id}", pos?.Name, positionId)
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Position>> DeletePositions(IEnumerable<Position> positionsToDelete)
        {
            // This check and the empty check below happen before the wrapper, so they are not
            // logged as operation failures.
            ArgumentNullException.ThrowIfNull(positionsToDelete);

            // A null element makes p?.SigurId null, and the lifted comparison with 0 is then
            // false. Nulls and ids of zero or below are dropped. For example, ids 4, 0, -1 and a
            // null entry leave only 4.
            var validPositions = positionsToDelete.Where(p => p?.SigurId > 0).ToList();
            if (validPositions.Count == 0)
            {
                Logger.LogWarning("Нет валидных должностей для удаления.");
                return [];
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // One bulk call is made. The success count reflects what the API returns as
                    // deleted, which can differ from the number requested.
                    var deleted = await Api.DeleteProfessions(Mapper.Map<List<PositionDto>>(validPositions));
                    return Mapper.Map<List<Position>>(deleted);
                },
                "массовом удалении должностей",
                () => Logger.LogInformation("Начало удаления {Count} должностей.", validPositions.Count),
                deleted => LogCount("Успешно удалено {Count} {PositionNotice}.", deleted)
            );
        }

        /// <inheritdoc/>
        public async Task<bool> DeletePosition(Position positionToDelete)
        {
            // Null is checked before the id, so a null argument gives ArgumentNullException and
            // never reaches ValidateSigurId.
            ArgumentNullException.ThrowIfNull(positionToDelete);
            ValidateSigurId(positionToDelete.SigurId, nameof(positionToDelete.SigurId));

            // The API's boolean is returned as is. A false result is only logged as unsuccessful
            // and is not turned into an exception.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.DeleteProfession(Mapper.Map<PositionDto>(positionToDelete)),
                $"удалении должности (ID: {positionToDelete.SigurId})",
                () => Logger.LogInformation("Начало удаления должности ID {Id}", positionToDelete.SigurId),
                deleted => Logger.LogInformation(
                    "Удаление должности ID {Id} завершено: {Status}.",
                    positionToDelete.SigurId,
                    deleted ? "успешно" : "неудачно"
                )
            );
        }

        /// <inheritdoc/>
        public async Task<Position> UpdatePosition(Position positionToUpdate)
        {
            // Both checks run before the wrapper, so a bad argument fails without an API call and
            // without the wrapper's error log.
            ArgumentNullException.ThrowIfNull(positionToUpdate);
            ValidateSigurId(positionToUpdate.SigurId, nameof(positionToUpdate.SigurId));

            // The success message is written at Debug level, unlike most success logs in this
            // class. It reads the name and id from the position returned by the API.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // A null reply is turned into a SigurIntegrationException inside the
                    // operation. The wrapper logs it and, since it is already an integration
                    // exception, rethrows it unchanged.
                    var updated = await Api.UpdatePosition(Mapper.Map<PositionDto>(positionToUpdate))
                                  ?? throw new SigurIntegrationException(
                                      $"СКУД не вернул обновлённую должность (ID: {positionToUpdate.SigurId}).");
                    return Mapper.Map<Position>(updated);
                },
                $"обновлении должности (ID: {positionToUpdate.SigurId})",
                () => Logger.LogInformation("Обновление должности ID {Id}.", positionToUpdate.SigurId),
                updated => Logger.LogDebug("Должность '{PosName}' (ID: {Id}) успешно обновлена.", updated.Name, updated.SigurId)
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Position>> UpdatePositions(IEnumerable<Position> positionsToUpdate)
        {
            ArgumentNullException.ThrowIfNull(positionsToUpdate);

            // Nulls and ids of zero or below are filtered out as in DeletePositions. Distinct then
            // relies on Position's own equality, so whether two entries with the same SigurId
            // merge depends on how Position defines equality.
            var validPositions = positionsToUpdate.Where(p => p?.SigurId > 0).Distinct().ToList();
            if (validPositions.Count == 0)
            {
                Logger.LogWarning("Нет валидных должностей для обновления.");
                return [];
            }

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // All remaining positions are sent in one bulk update, and the API reply is
                    // what gets mapped and counted.
                    var updated = await Api.UpdatePositions(Mapper.Map<List<PositionDto>>(validPositions));
                    return Mapper.Map<List<Position>>(updated);
                },
                "массовом обновлении должностей",
                () => Logger.LogInformation("Начало обновления {Count} должностей.", validPositions.Count),
                updated => LogCount("Обновлено {Count} {PositionNotice}.", updated)
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Position>> GetAllPositions()
        {
            // There are no input checks here. An empty list from the API is returned as an empty
            // sequence and logged with a count of 0.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<List<Position>>(await Api.GetPositions()),
                "получении всех должностей",
                () => Logger.LogInformation("Начало операции получения списка должностей из СКУД."),
                positions => LogCount("Получено {Count} {PositionNotice} из СКУД.", positions)
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Position>> GetPositionsByName(string posName)
        {
            // A null, empty or whitespace search text returns an empty sequence with a warning. No
            // API call is made and no exception is thrown.
            if (string.IsNullOrWhiteSpace(posName))
            {
                Logger.LogWarning("Поисковый запрос по имени должности пуст.");
                return [];
            }

            // The search sends a DTO that has only Name set to the raw search text.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<List<Position>>(await Api.GetPositionsByName(new PositionDTOBase { Name = posName })),
                $"поиске должностей по имени '{posName}'",
                () => Logger.LogInformation("Начало операции поиска должностей по наименованию '{Name}'", posName),
                positions => LogCount("Найдено {Count} {PositionNotice} по имени.", positions)
            );
        }

        /// <summary>
        /// The message template must have two placeholders, the count first and the word second.
        /// For example, three created positions fill {Count} with 3 and {PositionNotice} with the
        /// word returned for 3.
        /// </summary>
        private void LogCount(string message, IEnumerable<Position> positions)
        {
            // The grammar service enumerates the sequence again to count it.
            var (count, word) = _positionGrammarService.GetCountAndForm(positions);
            Logger.LogInformation(message, count, word);
        }
    }
}
