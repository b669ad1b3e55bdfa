/*
 * Sends an HTTP request through the shared client and turns the reply into a typed result or an
 * exception. The request comes from CreateRequestAsync. A successful reply must carry a body that
 * deserializes to a non-null TResult. A failed reply is logged with its body and then raises
 * either a SigurException, which holds the parsed error DTO and a code from DetermineErrorCode, or
 * an HttpRequestException.
 */
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.API.MessageContext;
using Syberia.Integration.Sigur.API.Utilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text.Json;

namespace Syberia.Integration.Sigur.API.Services;

internal sealed partial class SigurApiService : ISigurApiService
{
    private async Task<TResult?> SendRequestAsync<TResult>(
        HttpMethod method,
        string endpoint,
        object? content = null,
        bool throwOnError = true)
    {
        using var request = await CreateRequestAsync(method, endpoint, content);

        using var response = await _httpClient.SendAsync(request);
        if (response.IsSuccessStatusCode)
        {
            // A success without a body is rejected: a 204 or an explicit Content-Length of 0
            // throws, while an unknown length (null) still goes on to deserialization.
            if (response.StatusCode is System.Net.HttpStatusCode.NoContent ||
                response.Content.Headers.ContentLength == 0)
            {
                throw new InvalidOperationException(
                    "Ожидался ответ с телом, но получен NoContent или пустое тело.");
            }


            var stream = await response.Content.ReadAsStreamAsync();
            try
            {
                var result = await JsonSerializer.DeserializeAsync<TResult>(stream, _jsonOptions);
                if (result is null)
                {
                    throw new JsonException($"Не удалось десериализовать ответ как {typeof(TResult)}.");
                }

                return result;
            }
            finally
            {
                await stream.DisposeAsync();
            }
        }


        string? errorContent = null;
        // ContentLength is null when the length is unknown, so the body is read unless the header
        // says 0.
        if (response.Content != null && response.Content.Headers.ContentLength != 0)
        {
            errorContent = await response.Content.ReadAsStringAsync();
        }

        _logger.LogError("Запрос завершился неудачно. URL: {Url}, Статус: {StatusCode}, Ошибка: {ErrorContent}",
            request.RequestUri,
            response.StatusCode,
            errorContent ?? "<no content>");

        if (throwOnError)
        {
            SigurErrorDto? errorResponse = null;
            if (!string.IsNullOrEmpty(errorContent))
            {
                // If the body is not valid JSON for the DTO, only a warning is logged, and the
                // SigurException is then built with a null DTO.
                try
                {
                    errorResponse = JsonSerializer.Deserialize<SigurErrorDto?>(errorContent, _jsonOptions);
                }
                catch (JsonException jsonEx)
                {
                    _logger.LogWarning(jsonEx, "Не удалось десериализовать тело ошибки как SigurErrorDto. Content: {Content}", errorContent);
                }
            }

            throw new SigurException(
                DetermineErrorCode(errorResponse, response.StatusCode),
                errorResponse);
        }

        // With throwOnError false the method still throws, but only a plain HttpRequestException
        // naming the status code.
        throw new HttpRequestException($"Запрос завершился с кодом {response.StatusCode}");
    }
}
