/*
 * Integration tests for the department service. A three-level tree is built under a random name
 * prefix and read back by id, name, parent and recursive count. Paging, batch create and update,
 * the delete variants and input checks are also covered.
 */
using Syberia.Integration.Sigur.Application.Enums;
using Syberia.Integration.Sigur.Application.Filters;
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class DepartmentTests(SigurFixture sigur)
{
    private readonly IDepartmentService departments = sigur.Get<IDepartmentService>();

    [Fact]
    public async Task AddedDepartmentsAreReadBackByIdNameAllAndFilter()
    {
        var prefix = Guid.NewGuid().ToString("N")[..8];
        var head = await departments.AddDepartment(new DepartmentBase { Name = prefix + " Офис" });
        var child = await departments.AddDepartment(new DepartmentBase { Name = prefix + " Бухгалтерия", ParentId = head.SigurId });
        var grandChild = await departments.AddDepartment(new DepartmentBase { Name = prefix + " Касса", ParentId = child.SigurId });

        // Department ids are nullable, so a saved department's id is unwrapped with Value.
        var byId = await departments.GetDepartmentById(child.SigurId!.Value);
        Assert.Equal((prefix + " Бухгалтерия", head.SigurId), (byId.Name, byId.ParentId));
        // HasChildren is true here because the grandchild sits under this department.
        Assert.True(byId.HasChildren);
        Assert.Contains(await departments.GetAllDepartments(), d => d.SigurId == grandChild.SigurId);
        // A partial name is enough for GetDepartmentsByName, and only the middle department
        // matches it.
        Assert.Equal([child.SigurId], (await departments.GetDepartmentsByName(prefix + " Бух")).Select(d => d.SigurId));

        // The parent filter returns direct children only; the grandchild is left out.
        var children = await departments.GetFilteredDepartments(new DepartmentsFilter { FilterType = DeparmentFilterType.ByParientId, ParentId = head.SigurId });
        Assert.Equal([child.SigurId], children.Select(d => d.SigurId));
        // The recursive count under the head is 2, the child and the grandchild; the head itself
        // is not counted.
        var tree = new DepartmentsCountFilter { ParentId = head.SigurId, IsRecursive = true };
        Assert.Equal(2, await departments.GetFilteredDepartmentsCount(tree));
        var liked = await departments.GetFilteredDepartments(new DepartmentsFilter { FilterType = DeparmentFilterType.ByLikeName, Name = prefix });
        Assert.Equal(3, liked.Count());
    }

    [Fact]
    public async Task PagingAndCountCoverAllDepartments()
    {
        // Adding one department first keeps the first page from being empty.
        await departments.AddDepartment(new DepartmentBase { Name = "Склад" });
        var count = await departments.GetDepartmentsCount();
        var all = (await departments.GetAllDepartments()).Select(d => d.SigurId).ToList();

        // The first argument is an offset: offset 0 limit 1 plus offset 1 limit 3000 must equal
        // the full list in order.
        var firstPage = await departments.GetAllDepartmentsPaging(0, 1);
        var rest = await departments.GetAllDepartmentsPaging(1, 3000);

        Assert.Equal(all.Count, count);
        Assert.Equal(all, firstPage.Concat(rest).Select(d => d.SigurId));
        Assert.Single(firstPage);
    }

    [Fact]
    public async Task UpdatesOneAndMany()
    {
        // The blank-named entry is dropped rather than rejected, so three inputs give two
        // departments, while AddDepartment throws for the same name.
        var created = (await departments.CreateDepartments([new() { Name = "Цех 1" }, new() { Name = "Цех 2" }, new() { Name = " " }])).ToList();
        Assert.Equal(2, created.Count);

        created[0].Description = "первый";
        Assert.Equal("первый", (await departments.UpdateDepartment(created[0])).Description);

        created.ForEach(d => d.Name += " (новый)");
        var updated = await departments.UpdateDepartments(created);
        Assert.All(updated, d => Assert.EndsWith("(новый)", d.Name));
        Assert.Equal("Цех 2 (новый)", (await departments.GetDepartmentById(created[1].SigurId!.Value)).Name);
    }

    [Fact]
    public async Task DeletesByIdOneAndMany()
    {
        var created = (await departments.CreateDepartments([new() { Name = "А" }, new() { Name = "Б" }, new() { Name = "В" }, new() { Name = "Г" }])).ToList();

        Assert.True(await departments.DeleteDepartmentById(created[0].SigurId!.Value));
        Assert.True(await departments.DeleteDepartment(created[1]));
        // DeleteDepartments returns the removed departments in input order.
        var deleted = await departments.DeleteDepartments(created.Skip(2));

        Assert.Equal(created.Skip(2).Select(d => d.SigurId), deleted.Select(d => d.SigurId));
        var left = (await departments.GetAllDepartments()).Select(d => d.SigurId);
        Assert.Empty(left.Intersect(created.Select(d => d.SigurId)));
    }

    [Fact]
    public async Task InvalidInputIsRefused()
    {
        await Assert.ThrowsAsync<SigurIntegrationException>(() => departments.AddDepartment(new DepartmentBase { Name = " " }));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => departments.GetDepartmentById(0));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => departments.GetAllDepartmentsPaging(-1, 10));
        // Deleting id 0 raises ArgumentOutOfRangeException, not SigurIntegrationException like the
        // other checks.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => departments.DeleteDepartmentById(0));
    }
}
