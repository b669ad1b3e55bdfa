namespace Syberia.Integration.Sigur.API.Interfaces;

public interface ISigurHttpClient
{
    /// <summary>
    /// Отправка запроса в Sigur
    /// </summary>
    /// <param name="method">GET, POST, DELETE, PUT</param>
    /// <param name="endpoint">Rest api метод</param>
    /// <param name="content">Тело запроса для POST и PUT. Обычно это DTO</param>
    /// <param name="throwOnError">Выбрасывать ли ошибки сразу (не ждать сохранение лога)</param>
    Task<TResult>? SendRequestAsync<TResult>(HttpMethod method, string endpoint, object content = null, bool throwOnError = false) where TResult : class;
}
