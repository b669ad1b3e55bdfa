/*
 * Sends authenticated JSON requests to the Sigur API and turns the responses into typed results.
 * Each call builds a request carrying a fresh bearer token from the token manager and sends it
 * through the injected HttpClient. A success is deserialised with web-style JSON options
 * (camelCase, case-insensitive). A failure is logged, then returns null or throws, depending on
 * throwOnError.
 */
using System.Net.Http.Headers;
using System.Text.Json; 
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Auth;
using Syberia.Integration.Sigur.API.Interfaces;

namespace Syberia.Integration.Sigur.API.Services;

public class SigurHttpClient : ISigurHttpClient
{
    private readonly HttpClient _httpClient;
    private readonly ITokenManager _tokenManager;
    private readonly IConfiguration _configuration;
    private readonly ILogger _logger;
    private readonly JsonSerializerOptions _jsonOptions;

    public SigurHttpClient(HttpClient httpClient, ITokenManager tokenManager, IConfiguration configuration, ILogger<SigurHttpClient> logger)
    {
        _httpClient = httpClient;
        _tokenManager = tokenManager;
        _configuration = configuration;
        _logger = logger;
        _jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
    }

    private string BaseUrl => _configuration[$"{SigurOptions.SectionName}:BaseUrl"]?.TrimEnd('/') ??
                              throw new InvalidOperationException("_baseUrl is not configured");

    private async Task<HttpRequestMessage> CreateRequestAsync(HttpMethod method, string endpoint, object? content = null)
    {
        var fullUrl = new Uri(BaseUrl + "/" + endpoint.TrimStart('/'));

        // The token manager may log in or refresh first; its failures escape CreateRequestAsync
        // and are handled by the catch in SendRequestAsync.
        var token = await _tokenManager.GetAccessTokenAsync();

        var request = new HttpRequestMessage(method, fullUrl);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        if (content != null)
        {
            var json = JsonSerializer.Serialize(content, _jsonOptions);
            request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
        }

        return request;
    }

    public async Task<TResult?> SendRequestAsync<TResult>(
        HttpMethod method,
        string endpoint,
        object? content,
        bool throwOnError) where TResult : class
    {
        try
        {
            using var request = await CreateRequestAsync(method, endpoint, content);
            using var response = await _httpClient.SendAsync(request);

            // On a non-success status the body is logged, then null is returned or an
            // HttpRequestException is thrown. That exception is caught by the filter below, logged
            // a second time and rethrown.
            if (!response.IsSuccessStatusCode)
            {
                var errorResponse = await response.Content.ReadAsStringAsync();
                _logger.LogError(
                    "Request failed. URL: {Url}, Status: {StatusCode}, Error: {Error}",
                    request.RequestUri, response.StatusCode, errorResponse);

                if (throwOnError)
                {
                    throw new HttpRequestException(
                        $"Request failed with status {response.StatusCode}");
                }

                return null;
            }

            // Handling the TResult == object case (method returns bool)
            if (typeof(TResult) == typeof(object))
            {
                // With TResult object, an empty or 204 response yields a boxed true. If
                // ContentLength is unknown the body is read instead, and an empty body gives null.
                if (response.Content.Headers.ContentLength == 0 || response.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    return true as TResult;
                }
            }

            var responseContent = await response.Content.ReadAsStringAsync();

            if (string.IsNullOrWhiteSpace(responseContent))
            {
                return null;
            }

            return JsonSerializer.Deserialize<TResult>(responseContent, _jsonOptions);
        }
        catch (Exception ex) when (ex is AuthenticationException or HttpRequestException or JsonException)
        {
            // Only authentication, HTTP and JSON errors are absorbed when throwOnError is false;
            // any other exception type propagates regardless.
            _logger.LogError(ex, "Error in {Method} request to {Endpoint}", method, endpoint);

            if (throwOnError) throw;

            return null;
        }
    }
}
