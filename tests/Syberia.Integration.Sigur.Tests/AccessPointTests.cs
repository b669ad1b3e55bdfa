/*
 * Tests the access point service end to end against the shared Sigur fixture. The tests read the
 * seeded points and folders, bind and unbind points for an employee and a vehicle, attach points
 * to access rules and read the binding rows back, and expect bad ids and empty lists to be
 * refused. PointIds turns seeded point names into Sigur ids, so the tests rely on those names
 * being present. All tests share one fixture, so checks on global binding lists use Contains
 * rather than exact equality.
 */
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Utilities;
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Tests;

/// <summary>
/// xUnit gives every class in this collection one shared fixture and runs those classes one after
/// another, so bindings made by one test stay visible to the others.
/// </summary>
[Collection(SigurCollection.Name)]
public class AccessPointTests(SigurFixture sigur)
{
    private readonly IAccessPointsService points = sigur.Get<IAccessPointsService>();

    /// <summary>
    /// Single throws if a name is missing or appears twice, so each requested seeded name must be
    /// unique. The returned ids keep the order of the names passed in.
    /// </summary>
    private async Task<int[]> PointIds(params string[] names)
    {
        var all = await points.GetAccessPoints();
        return names.Select(n => all.Single(p => p.Name == n).SigurId).ToArray();
    }

    [Fact]
    public async Task ReadsAllByIdAndHierarchyFolders()
    {
        var all = (await points.GetAccessPoints()).ToList();
        var folders = await points.GetHierarchyFolders();

        // Expects exactly these two folders in this order, and nothing else from the hierarchy
        // call.
        Assert.Equal(["Главный корпус", "Парковка"], folders.Select(f => f.Name));
        Assert.All(folders, f => Assert.True(f.IsFolder));
        // The second folder (Парковка) holds both barrier points.
        var parking = folders.Last().SigurId;
        Assert.Equal(["Шлагбаум въезд", "Шлагбаум выезд"], all.Where(p => p.ParentId == parking).Select(p => p.Name));
        var gate = all.First(p => p.Name == "Турникет 1");
        var byId = await points.GetAccessPointById(gate.SigurId);
        // The tuple compares id, name, parent and folder flag in one assertion. Турникет 1 must
        // sit under the first folder.
        Assert.Equal((gate.SigurId, "Турникет 1", folders.First().SigurId, false), (byId.SigurId, byId.Name, byId.ParentId, byId.IsFolder));
    }

    [Fact]
    public async Task BindsReadsAndUnbindsForEmployeeAndVehicle()
    {
        var (emp, car, _) = await PassCardTests.Holders(sigur);
        var ids = await PointIds("Турникет 1", "Турникет 2", "Шлагбаум въезд");

        // The list carries a repeat of ids[0] and a 0. The next read-back must still equal ids
        // exactly, so neither may add an extra binding.
        await points.AssociateAccessPointsWithEmployeeByIds(emp.SigurId, [.. ids, ids[0], 0]);
        await points.AssociateAccessPointsWithVehicleByIds(car.SigurId, ids[2..]);
        // Assert.Equal on sequences also checks order, so the read must return points in the order
        // of ids.
        Assert.Equal(ids, (await points.GetAccessPointsForEmployeeById(emp.SigurId)).Select(p => p.SigurId));
        Assert.Equal(ids[2..], (await points.GetAccessPointsForVehicleById(car.SigurId)).Select(p => p.SigurId));

        // Unbinding the first two of the three leaves only the barrier point bound to the
        // employee.
        await points.DisassociateAccessPointsWithEmployeeByIds(emp.SigurId, ids[..2]);
        await points.DisassociateAccessPointsWithVehicleByIds(car.SigurId, ids[2..]);
        Assert.Equal(ids[2..], (await points.GetAccessPointsForEmployeeById(emp.SigurId)).Select(p => p.SigurId));
        Assert.Empty(await points.GetAccessPointsForVehicleById(car.SigurId));

        // 999_999 is taken to be an id that does not exist. The server's not-found error must
        // reach the caller as a SigurException carrying ObjectNotFound.
        var missing = await Assert.ThrowsAsync<SigurException>(() => points.AssociateAccessPointsWithEmployeeByIds(emp.SigurId, [999_999]));
        Assert.Equal(SigurErrorCode.ObjectNotFound, missing.ErrorCode);
    }

    [Fact]
    public async Task SignsAndUnsignsPointsOnRuleAndReadsBindings()
    {
        var rules = sigur.Get<IAccessRulesService>();
        var rule = await rules.TryCreateAccessRule(new AccessRuleBase { Name = "Проход " + Guid.NewGuid() });
        var other = await rules.TryCreateAccessRule(new AccessRuleBase { Name = "Проезд " + Guid.NewGuid() });
        var ids = await PointIds("Центральная проходная", "Шлагбаум выезд");

        await points.SigningAccessPointFromAccessRule(rule.SigurId, ids);
        // The second rule gets only ids[1], so that point ends up bound to two rules.
        await points.SigningAccessPointFromAccessRule(other.SigurId, ids[1..]);
        var byRule = await points.GetAccessPointRuleBindingsByRuleId(rule.SigurId);
        Assert.Equal(ids, byRule.Select(b => b.AccessPointId));
        Assert.All(byRule, b => Assert.Equal(rule.SigurId, b.AccessRuleId));
        var all = await points.GetAccessPointRuleBindings();
        Assert.Contains(all, b => (b.AccessRuleId, b.AccessPointId) == (other.SigurId, ids[1]));

        await points.UnSigningAccessPointFromAccessRule(rule.SigurId, ids[..1]);
        Assert.Equal(ids[1..], (await points.GetAccessPointRuleBindingsByRuleId(rule.SigurId)).Select(b => b.AccessPointId));
        // Unsigning from the first rule must leave the other rule's single binding untouched.
        Assert.Single(await points.GetAccessPointRuleBindingsByRuleId(other.SigurId));
    }

    [Fact]
    public async Task InvalidIdsAndEmptyListsAreRefused()
    {
        // Assert.ThrowsAsync matches the exact exception type, so a subclass here would fail the
        // test.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => points.GetAccessPointById(0));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => points.GetAccessPointsForEmployeeById(0));
        // Unlike the other id checks, a zero vehicle id is expected to raise
        // ArgumentOutOfRangeException.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => points.GetAccessPointsForVehicleById(0));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => points.GetAccessPointRuleBindingsByRuleId(-1));
        // Holder id 1 looks valid, so in those calls the refusal must come from the list itself:
        // an empty list, or one with only non-positive ids.
        Func<Task>[] refused =
        [
            () => points.AssociateAccessPointsWithEmployeeByIds(0, [1]),
            () => points.AssociateAccessPointsWithEmployeeByIds(1, []),
            () => points.AssociateAccessPointsWithEmployeeByIds(1, [0, -2]),
            () => points.DisassociateAccessPointsWithEmployeeByIds(1, []),
            () => points.AssociateAccessPointsWithVehicleByIds(-1, [1]),
            () => points.AssociateAccessPointsWithVehicleByIds(1, [0]),
            () => points.DisassociateAccessPointsWithVehicleByIds(1, []),
            () => points.SigningAccessPointFromAccessRule(0, [1]),
            () => points.SigningAccessPointFromAccessRule(1, []),
            () => points.UnSigningAccessPointFromAccessRule(1, [0]),
        ];
        foreach (var call in refused)
            await Assert.ThrowsAsync<SigurIntegrationException>(call);
    }
}
