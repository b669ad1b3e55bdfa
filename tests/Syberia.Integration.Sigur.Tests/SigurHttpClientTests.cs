/*
 * Calls the raw HTTP client directly against stub routes. It checks that a department created
 * through the service reads back from its route. An unknown id gives null by default and throws
 * HttpRequestException when throwOnError is set.
 */
using Syberia.Integration.Sigur.API.DTO;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class SigurHttpClientTests(SigurFixture sigur)
{
    private readonly ISigurHttpClient client = sigur.Get<ISigurHttpClient>();

    [Fact]
    public async Task GetReturnsWhatSigurHolds()
    {
        var created = await sigur.Get<IDepartmentService>().AddDepartment(new DepartmentBase { Name = "Через клиент" });

        // The path starts with a slash and is resolved against the configured base URL.
        var read = await client.SendRequestAsync<DepartmentDTO>(HttpMethod.Get, $"/api/v1/departments/{created.SigurId}")!;

        Assert.Equal((created.SigurId, "Через клиент"), (read.Id, read.Name));
    }

    [Fact]
    public async Task UnknownIdGivesNullOrThrows()
    {
        // By default, a missing object comes back as null instead of an exception.
        Assert.Null(await client.SendRequestAsync<DepartmentDTO>(HttpMethod.Get, "/api/v1/departments/999999")!);
        // This path has no leading slash; with throwOnError set, the same missing object throws.
        await Assert.ThrowsAsync<HttpRequestException>(() =>
            client.SendRequestAsync<DepartmentDTO>(HttpMethod.Get, "api/v1/departments/999999", throwOnError: true)!);
    }
}
