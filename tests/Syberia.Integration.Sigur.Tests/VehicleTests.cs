/*
 * Tests the vehicle service against the stub. It covers create, lookup, paging, batch update and
 * delete, moving a vehicle to an archive department and deleting its passes. It also checks bulk
 * assignment of access rules and access points, whose methods report through a boolean whether
 * anything is bound. Helpers give each vehicle its own new department with a random suffix, so
 * tests in the shared collection do not collide.
 */
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Utilities;
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Model.Base;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class VehicleTests(SigurFixture sigur)
{
    private readonly IVehicleService vehicles = sigur.Get<IVehicleService>();

    /// <summary>
    /// The six-character Guid suffix keeps department names unique across tests.
    /// </summary>
    private async Task<Department> Department(string name) =>
        await sigur.Get<IDepartmentService>().AddDepartment(new DepartmentBase { Name = name + " " + Guid.NewGuid().ToString("N")[..6] });

    /// <summary>
    /// Each vehicle made with this helper gets its own new garage department.
    /// </summary>
    private async Task<Vehicle> Vehicle(string plate = "А123ВС") => await vehicles.CreateVehicle(new VehicleBase { lpNumber = plate }, await Department("Гараж"));

    [Fact]
    public async Task CreatedVehicleIsReadBackByIdAndAll()
    {
        var garage = await Department("Гараж");
        var created = await vehicles.CreateVehicle(new VehicleBase { lpNumber = "О777ОО" }, garage);

        var byId = await vehicles.GetVehicleById(created.SigurId);
        Assert.Equal(("О777ОО", garage.SigurId), (byId!.lpNumber, byId.DepartmentId));
        Assert.Contains(await vehicles.GetAllVehicles(), v => v.SigurId == created.SigurId && v.lpNumber == "О777ОО");
    }

    [Fact]
    public async Task PagingCoversAllVehicles()
    {
        await Vehicle();
        var all = (await vehicles.GetAllVehicles()).Select(v => v.SigurId).ToList();

        var firstPage = await vehicles.GetVehiclesPaging(0, 1);
        // Page size 3000 is assumed to hold every remaining vehicle, so the two pages together
        // must equal the full list in order.
        var rest = await vehicles.GetVehiclesPaging(1, 3000);

        Assert.Single(firstPage);
        Assert.Equal(all, firstPage.Concat(rest).Select(v => v.SigurId));
    }

    [Fact]
    public async Task CreatesAndUpdatesOneAndMany()
    {
        // The blank plate is skipped, and the other two come back in input order.
        var created = (await vehicles.CreateVehicles([new() { lpNumber = "В1" }, new() { lpNumber = " " }, new() { lpNumber = "В2" }])).ToList();
        Assert.Equal(["В1", "В2"], created.Select(v => v.lpNumber));

        created[0].lpNumber = "Е001КХ";
        Assert.Equal("Е001КХ", (await vehicles.UpdateVehicle(created[0])).lpNumber);

        // The suffix is appended in memory, and the batch update must return and store it for each
        // vehicle.
        created.ForEach(v => v.lpNumber += "77");
        Assert.All(await vehicles.UpdateVehicles(created), v => Assert.EndsWith("77", v.lpNumber));
        Assert.Equal("В277", (await vehicles.GetVehicleById(created[1].SigurId))!.lpNumber);
    }

    [Fact]
    public async Task DeletesOneAndMany()
    {
        var created = (await vehicles.CreateVehicles([new() { lpNumber = "Д1" }, new() { lpNumber = "Д2" }, new() { lpNumber = "Д3" }])).ToList();

        Assert.True(await vehicles.DeleteVehicle(created[0]));
        // The batch delete returns the deleted vehicles in input order, and none of them stays in
        // the full list.
        var deleted = await vehicles.DeleteVehicles(created.Skip(1));

        Assert.Equal(created.Skip(1).Select(v => v.SigurId), deleted.Select(v => v.SigurId));
        Assert.Empty((await vehicles.GetAllVehicles()).Select(v => v.SigurId).Intersect(created.Select(v => v.SigurId)));
    }

    [Fact]
    public async Task ArchiveMovesVehicleToArchiveDepartment()
    {
        var vehicle = await Vehicle("Х500ХХ");
        var archive = await Department("Архив");

        // Archiving changes only the department; the plate stays the same.
        await vehicles.Archive(vehicle, archive, "Иванов Иван");

        var read = await vehicles.GetVehicleById(vehicle.SigurId);
        Assert.Equal(("Х500ХХ", archive.SigurId), (read!.lpNumber, read.DepartmentId));
    }

    [Fact]
    public async Task VehiclePassesAreDeleted()
    {
        var cards = sigur.Get<IPassCardService>();
        var vehicle = await Vehicle();
        var bound = new List<PassCard>();
        // Two random codes are made in a three-digit,five-digit form. The numbers 1 and 2 only set
        // how many there are.
        foreach (var code in new[] { 1, 2 }.Select(i => $"{Random.Shared.Next(100, 255)},{Random.Shared.Next(10000, 65535)}"))
        {
            var card = await cards.CreatePassCard(new PassCardBase { FormattedCodeKey = code, StartDate = DateTime.Today, ExpirationDate = DateTime.Today.AddDays(9) });
            await cards.TryAssociationByVehicle(card, vehicle);
            bound.Add(card);
        }

        // The passes are returned in input order. Afterwards the vehicle has no cards, and reading
        // a deleted card fails with ObjectNotFound.
        var deleted = await vehicles.DeleteVehiclePasses(vehicle, bound);

        Assert.Equal(bound.Select(c => c.SigurId), deleted.Select(c => c.SigurId));
        Assert.Empty(await cards.GetPassCardsByVehicle(vehicle));
        var gone = await Assert.ThrowsAsync<SigurException>(() => cards.TryGetPassCardById(bound[0].SigurId));
        Assert.Equal(SigurErrorCode.ObjectNotFound, gone.ErrorCode);
    }

    [Fact]
    public async Task AccessRulesAreAssignedAndRemovedForVehicles()
    {
        var rules = sigur.Get<IAccessRulesService>();
        // The rule is created so that at least one exists. Assigning then gives each vehicle every
        // rule, as the comparison below expects.
        await rules.TryCreateAccessRule(new AccessRuleBase { Name = "Транспорт" });
        Vehicle[] two = [await Vehicle(), await Vehicle()];

        // The get method returns false while the vehicle has no rules.
        Assert.False(await vehicles.GetVehiclesAccessrules(two[0]));
        Assert.True(await vehicles.AssignVehiclesAccessrules(two));
        Assert.True(await vehicles.GetVehiclesAccessrules(two[1]));
        var all = (await rules.TryGetAllAccessRules()).Select(r => r.SigurId).Order();
        Assert.Equal(all, (await rules.GetAccessRulesByVehicleId(two[1].SigurId)).Select(r => r.SigurId).Order());

        Assert.True(await vehicles.DeleteVehiclesAccessrules(two));
        Assert.False(await vehicles.GetVehiclesAccessrules(two[0]));
        Assert.False(await vehicles.GetVehiclesAccessrules(two[1]));
        // Deleting again returns false because no rules are left to remove.
        Assert.False(await vehicles.DeleteVehiclesAccessrules(two));
    }

    [Fact]
    public async Task AccessPointsAreBoundAndUnboundForVehicles()
    {
        Vehicle[] two = [await Vehicle(), await Vehicle()];

        // Binding attaches every non-folder access point to each vehicle, and the get method
        // returns true once they are bound.
        Assert.False(await vehicles.GetVehiclesAccesspoints(two));
        Assert.True(await vehicles.CreateVehiclesAccesspoints(two));
        Assert.True(await vehicles.GetVehiclesAccesspoints(two));
        var points = sigur.Get<IAccessPointsService>();
        var seeded = (await points.GetAccessPoints()).Where(p => !p.IsFolder).Select(p => p.SigurId).Order();
        Assert.Equal(seeded, (await points.GetAccessPointsForVehicleById(two[1].SigurId)).Select(p => p.SigurId).Order());
        Assert.True(await vehicles.DeleteVehiclesAccesspoints(two));
        Assert.False(await vehicles.GetVehiclesAccesspoints(two));
        // A second unbind returns false when nothing is left.
        Assert.False(await vehicles.DeleteVehiclesAccesspoints(two));
    }

    [Fact]
    public async Task InvalidInputIsRefused()
    {
        var garage = await Department("Гараж");
        var vehicle = await vehicles.CreateVehicle(new VehicleBase { lpNumber = "К1" }, garage);
        await Assert.ThrowsAsync<SigurIntegrationException>(() => vehicles.CreateVehicle(new VehicleBase { lpNumber = " " }, garage));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => vehicles.GetVehicleById(0));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => vehicles.DeleteVehicle(new Vehicle()));
        // A department with no id is refused as the archive target; the name argument can be left
        // out.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => vehicles.Archive(vehicle, new Department()));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => vehicles.GetVehiclesPaging(-1, 10));
        // A batch with only blank plates returns empty, and a batch of vehicles without ids
        // reports false, instead of throwing.
        Assert.Empty(await vehicles.CreateVehicles([new() { lpNumber = "" }]));
        Assert.False(await vehicles.AssignVehiclesAccessrules([new Vehicle()]));
    }
}
