using AutoMapper;
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Interfaces;

namespace Syberia.Integration.Sigur.Application.Services;

/// <summary>
/// Основа сервисов интеграции: API Sigur, маппер, логгер и общий порядок логирования и обработки ошибок
/// </summary>
internal abstract class SigurIntegrationServiceBase(ISigurApiService api, IMapper mapper, ILogger logger)
{
    protected ISigurApiService Api { get; } = api;

    protected IMapper Mapper { get; } = mapper;

    protected ILogger Logger { get; } = logger;

    /// <summary>
    /// Выполняет операцию: лог начала, лог успеха, лог ошибки. Ошибки Sigur и интеграции пробрасываются как есть,
    /// прочие оборачиваются в <see cref="SigurIntegrationException"/>.
    /// </summary>
    protected async Task<T> ExecuteWithLoggingAndExceptionHandlingAsync<T>(
        Func<Task<T>> operation,
        string operationName,
        Action? onStart = null,
        Action<T>? onSuccess = null)
    {
        onStart?.Invoke();
        try
        {
            var result = await operation();
            onSuccess?.Invoke(result);
            return result;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Ошибка при {Operation}", operationName);
            if (ex is SigurIntegrationException or API.Utilities.SigurException or API.Auth.AuthenticationException)
                throw;
            throw new SigurIntegrationException($"Ошибка при {operationName}", ex);
        }
    }

    /// <inheritdoc cref="ExecuteWithLoggingAndExceptionHandlingAsync{T}"/>
    protected Task ExecuteWithLoggingAndExceptionHandlingAsync(
        Func<Task> operation,
        string operationName,
        Action? onStart = null,
        Action? onSuccess = null) =>
        ExecuteWithLoggingAndExceptionHandlingAsync(
            async () => { await operation(); return true; },
            operationName,
            onStart,
            _ => onSuccess?.Invoke());

    /// <summary>
    /// Получает сущность по идентификатору и переводит её в доменную модель
    /// </summary>
    protected Task<TDomain> GetEntityByIdAsync<TDto, TDomain>(
        int id,
        Func<int, Task<TDto>> fetch,
        string notFoundMessage,
        Action? onStart = null,
        Action<TDomain>? onSuccess = null) =>
        ExecuteWithLoggingAndExceptionHandlingAsync(
            async () =>
            {
                var dto = await fetch(id);
                if (dto is null)
                    throw new SigurIntegrationException(notFoundMessage);
                return Mapper.Map<TDomain>(dto);
            },
            $"получении записи по идентификатору {id}",
            onStart,
            onSuccess);

    /// <summary>
    /// Создаёт сущность в Sigur и переводит ответ в доменную модель
    /// </summary>
    /// <param name="create">Вызов API создания</param>
    /// <param name="entityName">Название сущности для логов</param>
    /// <param name="notCreatedMessage">Сообщение, если Sigur ничего не вернул</param>
    protected Task<TDomain> ExecuteCreateEntityAsync<TDto, TDomain>(
        Func<Task<TDto>> create,
        string entityName,
        string? notCreatedMessage = null,
        Action? onStart = null,
        Action<TDomain>? onSuccess = null) =>
        ExecuteWithLoggingAndExceptionHandlingAsync(
            async () =>
            {
                var created = await create();
                if (created is null)
                    throw new SigurIntegrationException(notCreatedMessage ?? $"{entityName}: СКУД не вернул созданную запись");
                return Mapper.Map<TDomain>(created);
            },
            $"создании записи '{entityName}'",
            onStart,
            onSuccess);

    /// <summary>
    /// Идентификатор записи СКУД должен быть больше нуля
    /// </summary>
    protected void ValidateSigurId(int id, string paramName = "id")
    {
        if (id > 0)
        {
            return;
        }

        Logger.LogWarning("Недопустимый идентификатор '{Param}': {Id}. Должен быть больше 0.", paramName, id);
        throw new SigurIntegrationException("Некорректный идентификатор", new ArgumentOutOfRangeException(paramName, id, null));
    }

    /// <summary>
    /// Проверяет стартовый индекс пагинации; limit вне диапазона [0–3000] становится 3000
    /// </summary>
    protected int ValidatePaging(int offset, int limit)
    {
        if (offset < 0)
        {
            Logger.LogWarning("Попытка получения списка с невалидным стартовым индексом {Offset} - значение обязано быть положительным", offset);
            throw new SigurIntegrationException("Некорректный стартовый индекс", new ArgumentOutOfRangeException(nameof(offset)));
        }

        return limit is < 0 or > 3000 ? 3000 : limit;
    }
}
