/*
 * Integration tests for the access rule service. Helpers pick up to two real access points, create
 * numbered rules one after another and add a uniquely named department. The tests create, read,
 * update and delete rules, bind employees and vehicles and unbind them, and check that bad ids or
 * empty id lists raise SigurIntegrationException. Data left by other tests stays in place, so
 * checks filter on the ids each test made.
 */
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Model.Base;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Tests;

/// <summary>
/// Classes in one xUnit collection do not run in parallel with each other.
/// </summary>
[Collection(SigurCollection.Name)]
public class AccessRuleTests(SigurFixture sigur)
{
    private readonly IAccessRulesService rules = sigur.Get<IAccessRulesService>();

    /// <summary>
    /// Folders are skipped and at most two ids are taken in listing order. Later checks compare
    /// them with sorted read-back ids, so they rely on that listing being in ascending id order.
    /// </summary>
    private async Task<int[]> Points() =>
        (await sigur.Get<IAccessPointsService>().GetAccessPoints()).Where(p => !p.IsFolder).Select(p => p.SigurId).Take(2).ToArray();

    /// <summary>
    /// Rules are created one at a time and their ids are returned in creation order. The binding
    /// tests compare this array with sorted ids, so they expect each new rule to get a larger id.
    /// </summary>
    private async Task<int[]> NewRules(int count)
    {
        var ids = new List<int>();
        for (var i = 0; i < count; i++)
            ids.Add((await rules.TryCreateAccessRule(new AccessRuleBase { Name = "Правило " + i })).SigurId);
        return [.. ids];
    }

    /// <summary>
    /// A six-character GUID slice keeps department names distinct between runs.
    /// </summary>
    private async Task<Department> Department() =>
        await sigur.Get<IDepartmentService>().AddDepartment(new DepartmentBase { Name = "Отдел " + Guid.NewGuid().ToString("N")[..6] });

    [Fact]
    public async Task CreatedRuleIsReadBackWithPointsByIdAndAll()
    {
        var points = await Points();
        var created = await rules.TryCreateAccessRule(new AccessRuleBase { Name = "Проходная", Description = "днём", AccessPointIds = points });

        var byId = await rules.GetAccessRuleById(created.SigurId);
        Assert.Equal(("Проходная", "днём"), (byId.Name, byId.Description));
        Assert.Equal(points, byId.AccessPointIds.Order());
        // Exactly one rule in the full list may carry the new id.
        var fromAll = Assert.Single(await rules.TryGetAllAccessRules(), r => r.SigurId == created.SigurId);
        Assert.Equal(points, fromAll.AccessPointIds.Order());
    }

    [Fact]
    public async Task UpdatesKnownRuleAndReturnsUnknownAsGiven()
    {
        var points = await Points();
        var rule = await rules.TryCreateAccessRule(new AccessRuleBase { Name = "Склад", AccessPointIds = points });
        rule.Name = "Склад (ночь)";

        var updated = await rules.UpdateAccessRule(rule);
        Assert.Equal("Склад (ночь)", updated.Name);
        Assert.Equal(points, updated.AccessPointIds.Order());
        Assert.Equal("Склад (ночь)", (await rules.GetAccessRuleById(rule.SigurId)).Name);
        // For an id assumed not to exist, the update must hand back the very same instance, not a
        // copy or an exception.
        var unknown = new AccessRule { SigurId = 999_999, Name = "Нет такого" };
        Assert.Same(unknown, await rules.UpdateAccessRule(unknown));
    }

    [Fact]
    public async Task DeletesRule()
    {
        var id = (await NewRules(1))[0];

        Assert.True(await rules.DeleteAccessRuleById(id));
        Assert.DoesNotContain(await rules.TryGetAllAccessRules(), r => r.SigurId == id);
    }

    [Fact]
    public async Task EmployeesAreAddedToAndRemovedFromRules()
    {
        var employees = sigur.Get<IEmployeesService>();
        var department = await Department();
        var one = await employees.CreateEmployee(new EmployeeBase { Name = "Петров Пётр" }, department);
        var two = await employees.CreateEmployee(new EmployeeBase { Name = "Сидоров Сидор" }, department);
        var ids = await NewRules(2);

        await rules.AddEmployeeToAccessRuleByIds(one.SigurId, [ids[0]]);
        // Employee one gets the first rule a second time. The next check expects just the two rule
        // ids, so a repeated assignment must not create a duplicate.
        await rules.AddEmployeesToAccessRules(ids, [one.SigurId, two.SigurId]);
        Assert.Equal(ids, (await rules.GetAccessRulesByEmployeeId(one.SigurId)).Select(r => r.SigurId).Order());
        var ofRule = await rules.GetEmployeesByAccessRuleId(ids[1]);
        // Employees of a rule come back in creation order with their stored names.
        Assert.Equal([(one.SigurId, "Петров Пётр"), (two.SigurId, "Сидоров Сидор")], ofRule.Select(e => (e.SigurId, e.Name)));

        // Unbinding employee one from both rules leaves it on none, while employee two stays on
        // the first rule.
        await rules.RemoveEmployeeFromAccessRuleByIds(one.SigurId, ids);
        Assert.Empty(await rules.GetAccessRulesByEmployeeId(one.SigurId));
        Assert.Equal([two.SigurId], (await rules.GetEmployeesByAccessRuleId(ids[0])).Select(e => e.SigurId));
    }

    [Fact]
    public async Task VehiclesAreAddedToAndRemovedFromRules()
    {
        var vehicles = sigur.Get<IVehicleService>();
        var department = await Department();
        var one = await vehicles.CreateVehicle(new VehicleBase { lpNumber = "М111ММ" }, department);
        var two = await vehicles.CreateVehicle(new VehicleBase { lpNumber = "Н222НН" }, department);
        var ids = await NewRules(2);

        await rules.AddVehicleToAccessRuleByIds(one.SigurId, [ids[0]]);
        await rules.AddVehiclesToAccessRules(ids, [one.SigurId, two.SigurId]);
        Assert.Equal(ids, (await rules.GetAccessRulesByVehicleId(one.SigurId)).Select(r => r.SigurId).Order());
        var ofRule = await rules.GetVehiclesByAccessRuleId(ids[1]);
        // Vehicles are checked the same way as employees, with the plate number in place of the
        // name.
        Assert.Equal([(one.SigurId, "М111ММ"), (two.SigurId, "Н222НН")], ofRule.Select(v => (v.SigurId, v.lpNumber)));

        await rules.RemoveVehicleFromAccessRuleByIds(one.SigurId, ids);
        Assert.Empty(await rules.GetAccessRulesByVehicleId(one.SigurId));
        Assert.Equal([two.SigurId], (await rules.GetVehiclesByAccessRuleId(ids[0])).Select(v => v.SigurId));
    }

    [Fact]
    public async Task InvalidInputIsRefused()
    {
        // Zero or negative ids, a rule with no id, a zero access point id and empty id lists each
        // fail with SigurIntegrationException.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => rules.GetAccessRuleById(0));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => rules.DeleteAccessRuleById(-1));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => rules.UpdateAccessRule(new AccessRule()));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => rules.TryCreateAccessRule(new AccessRuleBase { AccessPointIds = [0] }));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => rules.GetEmployeesByAccessRuleId(0));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => rules.AddEmployeeToAccessRuleByIds(1, []));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => rules.AddVehiclesToAccessRules([1], []));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => rules.RemoveVehicleFromAccessRuleByIds(0, [1]));
    }
}
