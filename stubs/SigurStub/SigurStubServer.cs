// Stand-in for Sigur's REST server, for tests and the example: maps the REST contract onto SigurStore.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Primitives;

namespace SigurStub;

public static class SigurStubServer
{
    /// <summary>
    /// The stand-in bound to <paramref name="url"/> with all endpoints mapped; the caller starts and stops it.
    /// </summary>
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url);
        builder.Services.AddSingleton(new SigurStore(builder.Configuration.GetSection("Stub")));
        var app = builder.Build();
        var store = app.Services.GetRequiredService<SigurStore>();

        // One request at a time; bearer check; store errors become Sigur error bodies
        app.Use(async (context, next) =>
        {
            await store.Gate.WaitAsync();
            try
            {
                var authorization = context.Request.Headers.Authorization.ToString();
                if (!context.Request.Path.StartsWithSegments("/api/v1/auth") &&
                    !store.IsIssued(authorization.StartsWith("Bearer ") ? authorization[7..] : null))
                    throw new SigurStubException(401, "AccessDenied", "Нужен действующий токен");
                await next();
            }
            catch (SigurStubException e) { await Error(context, e.Status, e.Code, e.Message); }
            catch (Exception e) when (e is JsonException or FormatException or InvalidOperationException)
            {
                await Error(context, 400, "InvalidInputData", e.Message);
            }
            finally { store.Gate.Release(); }
        });

        app.MapPost("/api/v1/auth/login", async (HttpRequest request) => store.Login(await Body(request)));
        app.MapPost("/api/v1/auth/refresh", async (HttpRequest request) => store.Refresh(await Body(request)));

        foreach (var name in SigurStore.Collections)
        {
            var group = app.MapGroup("/api/v1/" + name);
            group.MapGet("", (HttpRequest request) => store.List(name, request.Query));
            group.MapGet("/count", (HttpRequest request) => name == "employees"
                ? (object)new { groupByField = (string?)null, employeeCount = store.List(name, request.Query).Count }
                : store.List(name, request.Query).Count);
            group.MapGet("/{id:int}", (int id) => store.Get(name, id));
            if (name == "accesspoints")
            {
                group.MapGet("/hierarchy", () => store.List(name, new QueryCollection(new Dictionary<string, StringValues> { ["isFolder"] = "true" })));
                continue;
            }

            group.MapPost("", async (HttpRequest request) =>
            {
                var created = store.Create(name, await Body(request));
                return Results.Created($"/api/v1/{name}/{created["id"]}", created);
            });
            group.MapPut("/{id:int}", async (int id, HttpRequest request) => store.Update(name, id, await Body(request)));
            group.MapDelete("/{id:int}", (int id) =>
            {
                store.Delete(name, id);
                return Results.NoContent();
            });
            group.MapPost("/create", async (HttpRequest request) => (await Rows(request)).Select(o => store.Create(name, o)).ToList());
            group.MapPost("/update", async (HttpRequest request) => store.UpdateMany(name, await Rows(request)));
            group.MapPost("/delete", async (HttpRequest request) => store.DeleteMany(name, await Rows(request)));
        }

        foreach (var path in SigurStore.BindingPaths)
        {
            var group = app.MapGroup("/api/v1/bindings/" + path);
            group.MapGet("", (HttpRequest request) => store.Bindings(path, request.Query));
            group.MapPost("", async (HttpRequest request) =>
            {
                store.Bind(path, await Rows(request));
                return Results.NoContent();
            });
            group.MapPost("/delete", async (HttpRequest request) =>
            {
                store.Unbind(path, await Rows(request));
                return Results.NoContent();
            });
        }

        return app;
    }

    private static async Task<JsonObject> Body(HttpRequest request) =>
        SigurStore.Normalize(await JsonSerializer.DeserializeAsync<JsonObject>(request.Body, JsonSerializerOptions.Web)
                             ?? throw new JsonException("Пустое тело запроса"));

    private static async Task<JsonObject[]> Rows(HttpRequest request) =>
        (await JsonSerializer.DeserializeAsync<JsonObject[]>(request.Body, JsonSerializerOptions.Web)
         ?? throw new JsonException("Пустое тело запроса")).Select(SigurStore.Normalize).ToArray();

    private static async Task Error(HttpContext context, int status, string code, string message)
    {
        context.Response.StatusCode = status;
        await context.Response.WriteAsJsonAsync(new { code, message });
    }
}
