/*
 * Checks that each module of the facade service has the same runtime type as the service resolved
 * on its own, then makes one call through every module.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class FacadeTests(SigurFixture sigur)
{
    [Fact]
    public async Task EveryModuleIsTheRegisteredServiceAndWorks()
    {
        var facade = sigur.Get<ISigurIntergrationService>();
        // Assert.IsType compares exact runtime types, not instances, so the facade may hold its
        // own objects.
        void Is<T>(T module) where T : notnull => Assert.IsType(sigur.Get<T>().GetType(), module);
        Is(facade.EmployeesModule);
        Is(facade.PositionsModule);
        Is(facade.DepartmentModule);
        Is(facade.PassCardModule);
        Is(facade.VehicleModule);
        Is(facade.AccessPointsModule);
        Is(facade.AccessRulesModule);
        Is(facade.AdmissionDocumentsModule);

        var department = await facade.DepartmentModule.AddDepartment(new DepartmentBase { Name = "Фасад" });
        // A department added through the facade is read back through the standalone service.
        Assert.Equal("Фасад", (await sigur.Get<IDepartmentService>().GetDepartmentById(department.SigurId!.Value)).Name);
        Assert.True(await facade.EmployeesModule.GetEmployeesCount() >= 0);
        Assert.NotNull(await facade.PositionsModule.GetAllPositions());
        Assert.NotNull(await facade.PassCardModule.GetAllPassCards());
        Assert.NotNull(await facade.VehicleModule.GetAllVehicles());
        // Unlike the other lists, the access point folder hierarchy must not be empty.
        Assert.NotEmpty(await facade.AccessPointsModule.GetHierarchyFolders());
        Assert.NotNull(await facade.AccessRulesModule.TryGetAllAccessRules());
        Assert.NotNull(await facade.AdmissionDocumentsModule.GetAllAsync());
    }
}
