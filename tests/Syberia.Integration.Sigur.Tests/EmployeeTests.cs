/*
 * Integration tests for the employee service. A helper gives each employee a random tab number and
 * its own new department, so lookups and filters can single it out. The tests cover read-back with
 * department and position, paging and count, tab number and name search, every filter type,
 * update, blocking, firing, archiving, deletion, card binding and input checks.
 */
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Utilities;
using Syberia.Integration.Sigur.Application.Enums;
using Syberia.Integration.Sigur.Application.Filters;
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Model.Base;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class EmployeeTests(SigurFixture sigur)
{
    private readonly IEmployeesService employees = sigur.Get<IEmployeesService>();
    private readonly IDepartmentService departments = sigur.Get<IDepartmentService>();
    private readonly IPositionsService positions = sigur.Get<IPositionsService>();

    [Fact]
    public async Task CreatedEmployeeIsReadBackWithDepartmentAndPosition()
    {
        // Tuple elements are awaited left to right, so the department exists before the position
        // is created.
        var (department, position) = (await NewDepartment(), await positions.CreatePosition(new PositionBase { Name = "Инженер" }));

        var created = await employees.CreateEmployee(new EmployeeBase { Name = "Сидоров Олег Ильич", TabId = Code() }, department, position);
        // The result is treated as nullable, yet a missing id throws instead, as the deletion test
        // shows.
        var read = (await employees.GetEmployeeById(created.SigurId))!;

        Assert.Equal(("Сидоров Олег Ильич", created.TabId), (read.Name, read.TabId));
        Assert.Equal((department.SigurId, department.Name), (read.DepartmentId, read.DepartmentName));
        Assert.Equal((position.SigurId, "Инженер"), (read.PositionId, read.PositionName));
        Assert.Contains(await employees.GetAllEmployees(), e => e.SigurId == created.SigurId);
    }

    [Fact]
    public async Task PagingAndCountCoverAllEmployees()
    {
        await Create("Петров Пётр Петрович");
        var all = (await employees.GetAllEmployees()).Select(e => e.SigurId).ToList();

        var firstPage = await employees.GetAllEmployeesPaging(0, 1);
        // Offset 0 limit 1 plus offset 1 limit 5000 must rebuild the full list in the same order,
        // and the count must match its length.
        var rest = await employees.GetAllEmployeesPaging(1, 5000);

        Assert.Equal(all.Count, await employees.GetEmployeesCount());
        Assert.Equal(all, firstPage.Concat(rest).Select(e => e.SigurId));
        Assert.Single(firstPage);
    }

    [Fact]
    public async Task FoundByTabNumber()
    {
        var created = await Create("Орлов Денис Юрьевич");

        Assert.Equal([created.SigurId], (await employees.GetByTabNumber(created.TabId!)).Select(e => e.SigurId));
    }

    [Fact]
    public async Task GetByNameKeepsMatchingInitials()
    {
        var ip = await Create("Иванов Иван Петрович");
        var ii = await Create("Иванов Илья Ильич");
        var sp = await Create("Иванов Сергей Петрович");
        var other = await Create("Петров Иван Иванович");
        int[] mine = [ip.SigurId, ii.SigurId, sp.SigurId, other.SigurId];

        // The search results expose Id, which is compared with SigurId. Intersecting keeps the
        // result order and drops employees from other tests.
        async Task<IEnumerable<int>> Find(string name) => (await employees.GetByName(name)).Select(e => e.Id).Intersect(mine);

        // The surname alone matches the three same-surname employees. Each added initial narrows
        // the match to first name, then patronymic, and a different surname never matches even
        // with the same first name.
        Assert.Equal([ip.SigurId, ii.SigurId, sp.SigurId], await Find("Иванов"));
        Assert.Equal([ip.SigurId, ii.SigurId], await Find("Иванов И."));
        Assert.Equal([ip.SigurId], await Find("Иванов И.П."));
        // A blank name yields an empty result, whereas a blank tab number is refused by
        // GetByTabNumber.
        Assert.Empty(await employees.GetByName(" "));
    }

    [Fact]
    public async Task EachFilterTypeSelectsItsEmployees()
    {
        // The random code doubles as a name prefix and as the position name, so the like-name and
        // position filters see only this test's employees.
        var prefix = Code();
        var (department, position) = (await NewDepartment(), await positions.CreatePosition(new PositionBase { Name = prefix }));
        var first = await employees.CreateEmployee(new EmployeeBase { Name = prefix + " Первый", TabId = Code() }, department, position);
        var second = await Create(prefix + " Второй");
        // Blocking the second employee gives BlockedOnly something to find and leaves the first as
        // a negative case.
        await employees.Block(second);

        async Task<IEnumerable<int>> Filter(EmployeeFilterType type, string? value = null, params int[] ids) =>
            (await employees.GetFilteredEmployees(new EmployeeFilter { FilterType = type, Value = value, Ids = ids })).Select(e => e.SigurId);

        // The full-name filter ignores letter case: the upper-cased name still finds the first
        // employee.
        Assert.Equal([first.SigurId], await Filter(EmployeeFilterType.ByFullName, (prefix + " первый").ToUpper()));
        Assert.Equal([first.SigurId, second.SigurId], await Filter(EmployeeFilterType.ByLikeName, prefix));
        var blocked = await Filter(EmployeeFilterType.BlockedOnly);
        Assert.Contains(second.SigurId, blocked);
        Assert.DoesNotContain(first.SigurId, blocked);
        // The unknown department id 999_999 in the list is ignored rather than causing a failure.
        Assert.Equal([first.SigurId], await Filter(EmployeeFilterType.ByDepartments, null, department.SigurId!.Value, 999_999));
        Assert.Equal([first.SigurId], await Filter(EmployeeFilterType.ByPositions, null, position.SigurId));
        Assert.Equal([first.SigurId], await Filter(EmployeeFilterType.ByTableNumber, first.TabId));
    }

    [Fact]
    public async Task UpdateChangesStoredEmployee()
    {
        var employee = await Create("Кузнецов Антон Олегович");
        employee.Name = "Кузнецов Антон Павлович";
        employee.Description = "переведён";

        var updated = await employees.UpdateEmployee(employee);

        Assert.Equal(("Кузнецов Антон Павлович", "переведён"), (updated.Name, updated.Description));
        Assert.Equal("переведён", (await employees.GetEmployeeById(employee.SigurId))!.Description);
    }

    [Fact]
    public async Task BlockUnblockFireAndArchive()
    {
        var employee = await Create("Соколов Иван Андреевич");
        async Task<Employee> Read() => (await employees.GetEmployeeById(employee.SigurId))!;

        Assert.True(await employees.Block(employee));
        Assert.True((await Read()).IsBlocked);
        Assert.True(await employees.UnBlock(employee));
        Assert.False((await Read()).IsBlocked);
        // Firing returns the employee already blocked, and the stored record agrees.
        Assert.True((await employees.TryFiredEmployee(employee)).IsBlocked);
        Assert.True((await Read()).IsBlocked);

        var archive = await NewDepartment();
        // Archiving is expected to move the employee into the given department and block it. The
        // filter by that department then finds exactly this employee.
        await employees.Archive(await Create("Лебедев Олег Ильич"), archive, "Администратор");
        var archived = (await employees.GetFilteredEmployees(new EmployeeFilter { FilterType = EmployeeFilterType.ByDepartments, Ids = [archive.SigurId!.Value] })).Single();
        Assert.Equal(("Лебедев Олег Ильич", archive.Name, true), (archived.Name, archived.DepartmentName, archived.IsBlocked));
    }

    [Fact]
    public async Task DeletedEmployeeIsGone()
    {
        var employee = await Create("Морозов Глеб Ильич");

        Assert.True(await employees.DeleteEmployee(employee));
        // After deletion, a lookup by id throws SigurException with ObjectNotFound instead of
        // returning null.
        var error = await Assert.ThrowsAsync<SigurException>(() => employees.GetEmployeeById(employee.SigurId));
        Assert.Equal(SigurErrorCode.ObjectNotFound, error.ErrorCode);
    }

    [Fact]
    public async Task BoundCardIsListedForEmployee()
    {
        var cards = sigur.Get<IPassCardService>();
        var employee = await Create("Волков Илья Сергеевич");
        // The card gets a random key and is valid from today for one year. It starts unbound, so
        // the employee has no cards yet.
        var card = await cards.CreatePassCard(new PassCardBase { FormattedCodeKey = Code(), StartDate = DateTime.Today, ExpirationDate = DateTime.Today.AddYears(1) });
        Assert.Empty(await employees.GetEmployeeCards(employee));

        await cards.TryAssociationByEmployee(card, employee);

        var listed = Assert.Single(await employees.GetEmployeeCards(employee));
        // The listed card carries the employee as its holder.
        Assert.Equal((card.SigurId, card.FormattedCodeKey, employee.SigurId), (listed.SigurId, listed.FormattedCodeKey, listed.CardHolder?.SigurId));
#pragma warning disable CS0618
        Assert.Equal([card.SigurId], (await employees.TryGetEmployeeCards(employee)).Select(c => c.SigurId));
#pragma warning restore CS0618
    }

    [Fact]
    public async Task InvalidInputIsRefused()
    {
        var department = await NewDepartment();
        await Assert.ThrowsAsync<SigurIntegrationException>(() => employees.GetAllEmployeesPaging(-1, 10));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => employees.GetByTabNumber(" "));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => employees.GetEmployeeById(0));
        // A negative offset, a blank tab number or name, a zero id, an employee with no id and a
        // department with no id are each refused with SigurIntegrationException.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => employees.Block(new Employee()));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => employees.CreateEmployee(new EmployeeBase { Name = " " }, department));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => employees.CreateEmployee(new EmployeeBase { Name = "Без Отдела" }, new Department()));
    }

    /// <summary>
    /// Ten hex characters of a fresh GUID, used for tab numbers, names and card keys that must not
    /// collide with earlier data.
    /// </summary>
    private static string Code() => Guid.NewGuid().ToString("N")[..10];

    private Task<Department> NewDepartment() => departments.AddDepartment(new DepartmentBase { Name = Code() + " Отдел" });

    private async Task<Employee> Create(string name) =>
        await employees.CreateEmployee(new EmployeeBase { Name = name, TabId = Code() }, await NewDepartment());
}
