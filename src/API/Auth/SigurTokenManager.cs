/*
 * Obtains and caches a bearer token for the Sigur API. It logs in with the configured login and
 * password, and later renews the token through the refresh endpoint. GetAccessTokenAsync is the
 * single entry point: under a one-slot semaphore it checks the cached token and expiry,
 * RefreshTokensAsync picks login or refresh, and UpdateTokens stores the result and raises
 * TokenRefreshed. ClearTokens wipes the same state under the same lock. IsServerReachable is a
 * separate TCP probe that touches none of the token state.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace Syberia.Integration.Sigur.API.Auth
{
    public interface ITokenManager
    {
        Task<string> GetAccessTokenAsync(bool forceRefresh = false);
        void ClearTokens();
        event EventHandler<TokenRefreshedEventArgs>? TokenRefreshed;
    }

    

    internal class SigurTokenManager : ITokenManager
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<SigurTokenManager> _logger;
        /// <summary>
        /// Single-slot gate held around every use of the token fields below, so concurrent callers
        /// wait for one refresh. It is not reentrant.
        /// </summary>
        private readonly SemaphoreSlim _tokenLock = new SemaphoreSlim(1, 1);
        private string? _accessToken;
        private string? _refreshToken;
        /// <summary>
        /// UTC instant after which the cached token counts as stale; DateTime.MinValue makes any
        /// check report stale.
        /// </summary>
        private DateTime _tokenExpiry;
        private readonly SigurOptions _options; // Сохраняем только опции

        public event EventHandler<TokenRefreshedEventArgs>? TokenRefreshed;

        public SigurTokenManager(
            IOptions<SigurOptions> sigurOptions,
            ILogger<SigurTokenManager> logger,
            IHttpClientFactory httpClientFactory)
        {
            _options = sigurOptions.Value ?? throw new ArgumentNullException(nameof(sigurOptions));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            _logger = logger ?? NullLogger<SigurTokenManager>.Instance;

            // Fails construction on a missing BaseUrl, Login or Password. AuthEndpoint and
            // RefreshEndpoint are not checked here and only fail when a request URI is built.
            ValidateConfiguration();
        }

        private void ValidateConfiguration()
        {
            if (string.IsNullOrEmpty(_options.BaseUrl))
                throw new InvalidOperationException("Base URL is not configured");

            if (string.IsNullOrEmpty(_options.Login))
                throw new InvalidOperationException("Login is not configured");

            if (string.IsNullOrEmpty(_options.Password))
                throw new InvalidOperationException("Password is not configured");

            _logger.LogDebug("Token manager successfully configured for base URL: {0}", _options.BaseUrl);
        }

        /// <summary>
        /// Returns the cached token unless forceRefresh is set or the token is missing or expired,
        /// in which case it renews first while holding the lock. A success always yields a
        /// non-empty token, because both network paths reject an empty one.
        /// </summary>
        public async Task<string> GetAccessTokenAsync(bool forceRefresh = false)
        {
            await _tokenLock.WaitAsync().ConfigureAwait(false);

            try
            {
                if (forceRefresh || TokenNeedsRefresh())
                {
                    _logger.LogDebug("ForceRefresh={0}, NeedsRefresh={1}", forceRefresh, TokenNeedsRefresh());
                    await RefreshTokensAsync().ConfigureAwait(false);
                }

                return _accessToken!;
            }
            finally
            {
                _tokenLock.Release();
            }
        }

        /// <summary>
        /// Clearing the refresh token as well sends the next GetAccessTokenAsync straight to a full
        /// login. The calling thread blocks synchronously on the lock until any refresh in progress
        /// ends.
        /// </summary>
        public void ClearTokens()
        {
            _tokenLock.Wait();
            try
            {
                _accessToken = null;
                _refreshToken = null;
                _tokenExpiry = DateTime.MinValue;
            }
            finally
            {
                _tokenLock.Release();
            }
            _logger.LogDebug("Tokens have been cleared");
        }

        private bool TokenNeedsRefresh()
        {
            // Example: a token stored at 10:00 UTC expires at 10:15, and a call at exactly
            // 10:15:00 already counts as stale because the comparison is >=.
            return string.IsNullOrEmpty(_accessToken) || DateTime.UtcNow >= _tokenExpiry;
        }

        /// <summary>
        /// With no refresh token it logs in; otherwise it tries the refresh endpoint and falls back
        /// to a login only on TokenRefreshException. Other refresh failures, such as network
        /// errors, skip the fallback. Every failure, including one from a login, is logged and
        /// rethrown wrapped in a new AuthenticationException.
        /// </summary>
        private async Task RefreshTokensAsync()
        {
            try
            {
                AuthResponse response;

                if (string.IsNullOrEmpty(_refreshToken))
                {
                    _logger.LogInformation("Performing initial authentication");
                    response = await AuthenticateAsync().ConfigureAwait(false);
                }
                else
                {
                    try
                    {
                        _logger.LogDebug("Refreshing token");
                        response = await RefreshTokenAsync().ConfigureAwait(false);
                    }
                    catch (TokenRefreshException ex)
                    {
                        _logger.LogWarning(ex, "Token refresh failed, falling back to authentication");
                        response = await AuthenticateAsync().ConfigureAwait(false);
                    }
                }

                UpdateTokens(response);
                _logger.LogDebug("Token updated and expires at {0}", _tokenExpiry);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to update tokens");
                throw new AuthenticationException("Failed to update tokens", ex);
            }
        }

        /// <summary>
        /// Overwrites both tokens from the response, so a response without a refresh token makes
        /// the next renewal a full login. Expiry is always 15 minutes after receipt, whatever the
        /// server returns. Handlers run while GetAccessTokenAsync holds the lock, so a handler
        /// calling back into this manager would wait on itself.
        /// </summary>
        private void UpdateTokens(AuthResponse authResponse)
        {
            _accessToken = authResponse.Token;
            _refreshToken = authResponse.RefreshToken;
            _tokenExpiry = DateTime.UtcNow.AddMinutes(15); // Fixed expiry time
            TokenRefreshed?.Invoke(this, new TokenRefreshedEventArgs
            {
                NewToken = _accessToken,
                ExpiresAt = _tokenExpiry
            });
        }

        private async Task<AuthResponse> AuthenticateAsync()
        {
            var authRequest = new
            {
                login = _options.Login,
                password = _options.Password
            };

            var requestUri = new Uri(new Uri(_options.BaseUrl), _options.AuthEndpoint);
            _logger.LogDebug("Sending authentication request to {0}", requestUri);

            using var request = new HttpRequestMessage(HttpMethod.Post, requestUri)
            {
                Content = JsonContent.Create(authRequest)
            };

           var client = _httpClientFactory.CreateClient();

            using var response = await client.SendAsync(request).ConfigureAwait(false);

            // A rejected login throws with the status and the response body, which also goes to
            // the error log; a success without a token is also treated as a failed login.
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                _logger.LogError("Authentication failed with status code {StatusCode} - {Error}", response.StatusCode, content);
                throw new AuthenticationException($"Authentication failed with status code {response.StatusCode}. {content}");
            }

            var result = await response.Content.ReadFromJsonAsync<AuthResponse>().ConfigureAwait(false);
            if (result == null || string.IsNullOrEmpty(result.Token))
            {
                throw new AuthenticationException("Empty token received from server", System.Net.HttpStatusCode.NotFound);
            }

            return result;
        }

        /// <summary>
        /// Every refresh failure surfaces as TokenRefreshException so that RefreshTokensAsync can
        /// fall back to a full login.
        /// </summary>
        private async Task<AuthResponse> RefreshTokenAsync()
        {
            if (string.IsNullOrEmpty(_refreshToken))
            {
                throw new TokenRefreshException("Refresh token is not available");
            }

            var refreshRequest = new
            {
                refreshToken = _refreshToken
            };

            var requestUri = new Uri(new Uri(_options.BaseUrl), _options.RefreshEndpoint);
            _logger.LogDebug("Sending refresh request to {Url}", requestUri);

            using var request = new HttpRequestMessage(HttpMethod.Post, requestUri)
            {
                Content = JsonContent.Create(refreshRequest)
            };

            // Просто создаем клиент
            var client = _httpClientFactory.CreateClient();

            using var response = await client.SendAsync(request).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                _logger.LogError("Token refresh failed: {StatusCode} - {Error}",
                    response.StatusCode, content);
                throw new TokenRefreshException($"Token refresh failed: {response.StatusCode}. {content}");
            }

            var result = await response.Content.ReadFromJsonAsync<AuthResponse>().ConfigureAwait(false);
            if (result == null || string.IsNullOrEmpty(result.Token))
            {
                throw new TokenRefreshException("Invalid refresh response: token is empty");
            }

            return result;
        }

        /// <summary>
        /// Opens a raw TCP connection to host:port with a 10-second limit and reports whether it
        /// succeeded. Timeouts, socket errors and invalid arguments return false with a warning;
        /// other exceptions propagate.
        /// </summary>
        public async Task<bool> IsServerReachable(string host, int port)
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            try
            {
                using var tcpClient = new TcpClient();
                await tcpClient.ConnectAsync(host, port, cts.Token).ConfigureAwait(false);
                return tcpClient.Connected;
            }
            catch (Exception ex) when (ex is OperationCanceledException or SocketException or ArgumentException)
            {
                _logger.LogWarning(
                    "Server unreachable: {Host}:{Port} - {Message}",
                    host, port, ex.Message);
                return false;
            }
        }
    }
}
