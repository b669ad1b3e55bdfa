/*
 * Starts the Sigur stub web application on a free loopback port and builds containers that point
 * at it. The stub is created only after the port is chosen, and the default container only after
 * the stub is running. BuildContainer makes extra containers, each with its own token manager and
 * optional extra registrations. All classes in the Sigur collection share one fixture and so one
 * stub.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SigurStub;

namespace Syberia.Integration.Sigur.Tests;

/// <summary>
/// Стенд Sigur в процессе на 127.0.0.1 со свободным портом и контейнер, собранный как в примере
/// </summary>
public sealed class SigurFixture : IAsyncLifetime
{
    public WebApplication Stub { get; private set; } = null!;

    public string BaseUrl { get; private set; } = string.Empty;

    public ServiceProvider Services { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Port 0 asks the OS for a free port. The listener is stopped at once, so the stub can
        // bind that port next.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        BaseUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        Stub = SigurStubServer.Create(BaseUrl);
        await Stub.StartAsync();
        // This shared container serves Get; tests that need different settings call
        // BuildContainer.
        Services = BuildContainer();
    }

    /// <summary>
    /// Новый контейнер со своим менеджером токенов
    /// </summary>
    public ServiceProvider BuildContainer(string password = "admin", Action<IServiceCollection>? configure = null)
    {
        // The settings are kept in memory under the SigurCreditial section, so only the password
        // changes between containers.
        var services = new ServiceCollection()
            .AddSigurIntegration(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["SigurCreditial:BaseUrl"] = BaseUrl,
                ["SigurCreditial:Login"] = "admin",
                ["SigurCreditial:Password"] = password,
                ["SigurCreditial:AuthEndpoint"] = "/api/v1/auth/login",
                ["SigurCreditial:RefreshEndpoint"] = "/api/v1/auth/refresh",
            }).Build());
        // The callback runs after AddSigurIntegration, so its registrations can add to or change
        // the defaults.
        configure?.Invoke(services);
        return services.BuildServiceProvider();
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    public async Task DisposeAsync()
    {
        // The container is disposed before the stub stops.
        await Services.DisposeAsync();
        await Stub.StopAsync();
        await Stub.DisposeAsync();
    }
}

/// <summary>
/// Test classes marked with this collection name share one SigurFixture, and xUnit does not run
/// them in parallel with each other.
/// </summary>
[CollectionDefinition(Name)]
public sealed class SigurCollection : ICollectionFixture<SigurFixture>
{
    public const string Name = "Sigur";
}
