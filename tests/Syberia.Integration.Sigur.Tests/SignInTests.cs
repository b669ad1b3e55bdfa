/*
 * Tests how the token manager signs in, refreshes and reports errors, reading its log messages.
 * Each token test builds its own container with a list logger, so the log holds only that
 * container's messages. A forced refresh should use the refresh token. When the stub has revoked
 * that token, the manager logs a failure and falls back to a new login.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SigurStub;
using Syberia.Integration.Sigur.API.Auth;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Utilities;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class SignInTests(SigurFixture sigur)
{
    [Fact]
    public async Task FirstCallLogsInThenForcedRefreshUsesRefreshToken()
    {
        // A fresh container has its own token manager, so this test starts with no token cached.
        var (provider, log) = BuildWithLog();
        using var _ = provider;
        var tokens = provider.GetRequiredService<ITokenManager>();
        var api = provider.GetRequiredService<ISigurApiService>();

        // The first API call triggers the initial login; the token read next comes from that
        // login.
        await api.GetDepartmentsCount();
        var first = await tokens.GetAccessTokenAsync();
        var refreshed = await tokens.GetAccessTokenAsync(forceRefresh: true);
        await api.GetDepartmentsCount();

        Assert.NotEqual(first, refreshed);
        // The log must show exactly one initial login; the refresh must not log in again.
        Assert.Single(log, m => m == "Performing initial authentication");
        Assert.Contains("Refreshing token", log);
        Assert.DoesNotContain(log, m => m.StartsWith("Token refresh failed"));
    }

    [Fact]
    public async Task RefusedRefreshFallsBackToLogin()
    {
        var (provider, log) = BuildWithLog();
        using var _ = provider;
        var tokens = provider.GetRequiredService<ITokenManager>();
        await tokens.GetAccessTokenAsync();

        // Revoking refresh tokens in the stub's store forces the refresh path to fail, so the
        // manager has to fall back to logging in.
        sigur.Stub.Services.GetRequiredService<SigurStore>().RevokeRefreshTokens();
        await tokens.GetAccessTokenAsync(forceRefresh: true);
        // After the fallback, an API call must still succeed with the new token.
        await provider.GetRequiredService<ISigurApiService>().GetDepartmentsCount();

        Assert.Contains(log, m => m.StartsWith("Token refresh failed"));
        Assert.Contains("Refreshing token", log);
    }

    [Fact]
    public async Task WrongPasswordEndsInAuthenticationException()
    {
        using var provider = sigur.BuildContainer(password: "wrong");
        var api = provider.GetRequiredService<ISigurApiService>();

        // With the wrong password, the login inside the first API call ends in
        // AuthenticationException.
        await Assert.ThrowsAsync<AuthenticationException>(() => api.GetDepartmentsCount());
    }

    [Fact]
    public async Task FailedCallRaisesSigurExceptionWithErrorCode()
    {
        var api = sigur.Get<ISigurApiService>();

        var notFound = await Assert.ThrowsAsync<SigurException>(() => api.GetDepartmentById(999_999));
        Assert.Equal(SigurErrorCode.ObjectNotFound, notFound.ErrorCode);
    }

    private (ServiceProvider Provider, List<string> Log) BuildWithLog()
    {
        var log = new List<string>();
        // Debug level is set so that the token manager's lower-level messages reach the list.
        var provider = sigur.BuildContainer(configure: services =>
            services.AddLogging(b => b.SetMinimumLevel(LogLevel.Debug).AddProvider(new ListLoggerProvider(log))));
        return (provider, log);
    }

    /// <summary>
    /// Собирает сообщения логов в список
    /// </summary>
    private sealed class ListLoggerProvider(List<string> log) : ILoggerProvider, ILogger
    {
        /// <summary>
        /// The same instance serves as the logger for every category, so all messages land in one
        /// list.
        /// </summary>
        public ILogger CreateLogger(string categoryName) => this;

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            // The lock keeps additions to the shared list safe when messages come from several
            // threads.
            lock (log) log.Add(formatter(state, exception));
        }

        public void Dispose() { }
    }
}
