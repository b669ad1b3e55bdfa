/*
 * Builds JSON requests against the configured base address with a bearer token, and sends those
 * whose success reply has no body. On a failed status the body is logged, parsed as SigurErrorDto
 * when possible, and turned into a SigurException. That exception's code comes from the body or,
 * failing that, from the HTTP status. The injected client, the token manager, the options captured
 * once at construction and one Web-default JSON setting serve every request, and
 * CreateRequestAsync supplies the URL, auth header and content before each send.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Syberia.Integration.Sigur.API.Auth;

namespace Syberia.Integration.Sigur.API.Services;

/// <summary>
/// Клиент REST API Sigur: запросы с bearer-токеном и разбор ошибок
/// </summary>
internal sealed partial class SigurApiService
{
    private readonly HttpClient _httpClient;
    private readonly ITokenManager _tokenManager;
    private readonly SigurOptions _options;
    private readonly ILogger<SigurApiService> _logger;
    /// <summary>
    /// Web defaults give camelCase property names and case-insensitive reading; the same instance
    /// serializes request bodies and parses error replies.
    /// </summary>
    private readonly JsonSerializerOptions _jsonOptions = new(JsonSerializerDefaults.Web);

    public SigurApiService(
        HttpClient httpClient,
        ITokenManager tokenManager,
        IOptions<SigurOptions> options,
        ILogger<SigurApiService> logger)
    {
        _httpClient = httpClient;
        _tokenManager = tokenManager;
        _options = options.Value;
        _logger = logger;
    }

    private async Task<HttpRequestMessage> CreateRequestAsync(HttpMethod method, string endpoint, object? content)
    {
        // Trimming both sides leaves exactly one slash at the join: base "X/api/" with endpoint
        // "/vehicles" gives "X/api/vehicles".
        var uri = new Uri(_options.BaseUrl.TrimEnd('/') + "/" + endpoint.TrimStart('/'));
        var request = new HttpRequestMessage(method, uri);
        // A token is requested for every request, so each one carries whatever the token manager
        // returns at that moment.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _tokenManager.GetAccessTokenAsync());
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        if (content is not null)
        {
            request.Content = new StringContent(JsonSerializer.Serialize(content, _jsonOptions), Encoding.UTF8, "application/json");
        }

        return request;
    }

    /// <summary>
    /// Запрос, на который Sigur отвечает пустым телом (удаление, привязки)
    /// </summary>
    private async Task SendRequestAsync(HttpMethod method, string endpoint, object? content = null)
    {
        using var request = await CreateRequestAsync(method, endpoint, content);
        using var response = await _httpClient.SendAsync(request);
        if (response.IsSuccessStatusCode)
        {
            return;
        }

        var body = await response.Content.ReadAsStringAsync();
        _logger.LogError("Запрос завершился неудачно. URL: {Url}, Статус: {StatusCode}, Ошибка: {ErrorContent}",
            request.RequestUri, response.StatusCode, body);
        SigurErrorDto? error = null;
        try
        {
            // Empty or blank bodies skip parsing and leave error null.
            error = string.IsNullOrWhiteSpace(body) ? null : JsonSerializer.Deserialize<SigurErrorDto>(body, _jsonOptions);
        }
        catch (JsonException)
        {
            _logger.LogWarning("Не удалось разобрать тело ошибки как SigurErrorDto. Content: {Content}", body);
        }

        throw new SigurException(DetermineErrorCode(error, response.StatusCode), error);
    }

    /// <summary>
    /// Код ошибки из тела ответа, иначе по HTTP-статусу
    /// </summary>
    private static SigurErrorCode DetermineErrorCode(SigurErrorDto? error, HttpStatusCode statusCode)
    {
        // Matching against the body's Code ignores case; a null body or null Code fails here and
        // falls through to the status mapping.
        if (Enum.TryParse<SigurErrorCode>(error?.Code, true, out var code))
        {
            return code;
        }

        // For example, a 404 without a usable code yields ObjectNotFound, and a 502 yields
        // UnknownError.
        return statusCode switch
        {
            HttpStatusCode.BadRequest or HttpStatusCode.UnprocessableEntity => SigurErrorCode.InvalidInputData,
            HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden => SigurErrorCode.AccessDenied,
            HttpStatusCode.NotFound => SigurErrorCode.ObjectNotFound,
            HttpStatusCode.Conflict => SigurErrorCode.DuplicateObject,
            HttpStatusCode.InternalServerError => SigurErrorCode.InternalServerError,
            HttpStatusCode.ServiceUnavailable => SigurErrorCode.ServiceUnavailable,
            HttpStatusCode.RequestTimeout or HttpStatusCode.GatewayTimeout => SigurErrorCode.Timeout,
            _ => SigurErrorCode.UnknownError
        };
    }
}
