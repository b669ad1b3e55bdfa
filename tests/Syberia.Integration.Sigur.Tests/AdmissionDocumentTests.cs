/*
 * Integration tests for admission document patterns: creation, name and category filters, paging,
 * update, deletion, per-category and required listings, and document values held by an employee
 * and a vehicle. Patterns from other runs stay behind, so checks filter by a random name prefix or
 * intersect results with the ids each test created.
 */
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Utilities;
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Enums;
using Syberia.Integration.Sigur.Domain.Model.Base;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class AdmissionDocumentTests(SigurFixture sigur)
{
    private readonly IAdmissionDocumentsService docs = sigur.Get<IAdmissionDocumentsService>();

    /// <summary>
    /// Every pattern made here is date-typed; only the name, holder category and required flag
    /// vary.
    /// </summary>
    private Task<AdmissionDocumentPattern> Create(string name, DocumentHolderCategory category, bool required = false) =>
        docs.CreateAsync(new AdmissionDocumentBase { Name = name, Type = DocumentType.Date, Category = category, Required = required });

    [Fact]
    public async Task CreatesReadsFiltersUpdatesAndDeletes()
    {
        var prefix = Guid.NewGuid().ToString("N")[..8];
        var doc = await Create(prefix + " Медосмотр", DocumentHolderCategory.Employee, required: true);
        await Create(prefix + " Медосмотр ТС", DocumentHolderCategory.Vehicle);

        Assert.Equal((prefix + " Медосмотр", DocumentType.Date, DocumentHolderCategory.Employee, true),
            (doc.Name, doc.Type, doc.Category, doc.Required));
        Assert.Contains(await docs.GetAllAsync(), d => d.SigurId == doc.SigurId);
        // Filtering by employee entity, required flag and prefix leaves only the required employee
        // pattern. The name-only filter finds both, so a partial name is enough to match.
        var filter = new SigurQueryFilterAdmisGet { Entity = SigurQueryAdmissionDocumentEntity.EMPLOYEES, Required = true, Name = prefix };
        Assert.Equal([doc.SigurId], (await docs.GetByFilterAsync(filter)).Select(d => d.SigurId));
        Assert.Equal(2, (await docs.GetByFilterAsync(new SigurQueryFilterAdmisGet { Name = prefix })).Count);

        doc.Name += " (новый)";
        doc.Type = DocumentType.String;
        var updated = await docs.UpdateAsync(doc);
        Assert.Equal((doc.Name, DocumentType.String), (updated.Name, updated.Type));

        // DeleteAsync returns the removed pattern with the same id.
        Assert.Equal(doc.SigurId, (await docs.DeleteAsync(doc)).SigurId);
        Assert.DoesNotContain(await docs.GetAllAsync(), d => d.SigurId == doc.SigurId);
    }

    [Fact]
    public async Task PagingCoversAllDocuments()
    {
        // Creating one pattern first keeps the first page from being empty.
        await Create("Пропуск", DocumentHolderCategory.Visitors);
        var all = (await docs.GetAllAsync()).Select(d => d.SigurId).ToList();

        // The first argument is an item offset, not a page number. Offset 0 limit 1 plus offset 1
        // limit 3000 must equal GetAllAsync in the same order, which holds while fewer than 3001
        // patterns exist.
        var firstPage = await docs.GetAllAsyncPaging(0, 1);
        var rest = await docs.GetAllAsyncPaging(1, 3000);

        Assert.Single(firstPage);
        Assert.Equal(all, firstPage.Concat(rest).Select(d => d.SigurId));
    }

    [Fact]
    public async Task CategoriesAndRequiredDocumentsPerHolder()
    {
        var emp = await Create("Инструктаж", DocumentHolderCategory.Employee, required: true);
        var empOptional = await Create("Справка", DocumentHolderCategory.Employee);
        var veh = await Create("Техосмотр", DocumentHolderCategory.Vehicle, required: true);
        var vehOptional = await Create("Страховка", DocumentHolderCategory.Vehicle);
        var vis = await Create("Паспорт", DocumentHolderCategory.Visitors);

        int[] mine = [emp.SigurId, empOptional.SigurId, veh.SigurId, vehOptional.SigurId, vis.SigurId];
        // Intersect keeps the listing order and drops patterns not made here, so the expected
        // arrays also require creation order within each listing.
        int[] Mine(IEnumerable<AdmissionDocumentPattern> list) => list.Select(d => d.SigurId).Intersect(mine).ToArray();
        Assert.Equal([emp.SigurId, empOptional.SigurId], Mine(await docs.GetEmployeeCategoriesAsync()));
        Assert.Equal([veh.SigurId, vehOptional.SigurId], Mine(await docs.GetVehicleCategoriesAsync()));
        var visitors = await docs.GetVisitorsCategoriesAsync();
        Assert.Equal([vis.SigurId], Mine(visitors));
        Assert.All(visitors, d => Assert.Equal(DocumentHolderCategory.Visitors, d.Category));

        var empRequired = await docs.GetEmployeeRequiredAsync();
        var vehRequired = await docs.GetVehicleRequiredAsync();
        Assert.Equal([emp.SigurId], Mine(empRequired));
        Assert.Equal([veh.SigurId], Mine(vehRequired));
        // Every entry of both required listings must have Required set, not only this test's.
        Assert.All(empRequired.Concat(vehRequired), d => Assert.True(d.Required));
    }

    [Fact]
    public async Task EmployeeAndVehicleDocumentsAreUpdatedAndReadBack()
    {
        var department = await sigur.Get<IDepartmentService>().AddDepartment(new DepartmentBase { Name = "Гараж" });
        var first = await Create("Допуск 1", DocumentHolderCategory.Employee);
        var second = await Create("Допуск 2", DocumentHolderCategory.Employee);
        var employee = await sigur.Get<IEmployeesService>().CreateEmployee(new EmployeeBase { Name = "Иванов Иван" }, department,
            admissionDocuments: [new AdmissionDocument { PatternId = first.SigurId, Value = "2030-01-01" }]);
        var vehicle = await sigur.Get<IVehicleService>().CreateVehicle(new VehicleBase { lpNumber = "А123ВС77" }, department);

        // A held document carries its pattern's id as SigurId and the value given when the
        // employee was created.
        var held = Assert.Single(await docs.GetByEmployeeAsync(employee));
        Assert.Equal((first.SigurId, "2030-01-01"), (held.SigurId, held.Value));
        Assert.Empty(await docs.GetByVehicleAsync(vehicle));

        second.Value = "да";
        // Only the second pattern is sent, and afterwards the employee holds only that one, so the
        // update replaces the holder's documents rather than merging them.
        await docs.UpdateByEmployeeAsync(employee, [second]);
        first.Value = "2031-12-31";
        // Values are set on the pattern objects themselves. The vehicle receives both, with the
        // first pattern's new date.
        await docs.UpdateByVehicleAsync(vehicle, [first, second]);

        held = Assert.Single(await docs.GetByEmployeeAsync(employee));
        Assert.Equal((second.SigurId, "да"), (held.SigurId, held.Value));
        // Sorting by id fixes the order; the expected list assumes the earlier-created pattern has
        // the lower id.
        var vehicleDocs = (await docs.GetByVehicleAsync(vehicle)).OrderBy(d => d.SigurId).Select(d => (d.SigurId, d.Value));
        Assert.Equal([(first.SigurId, "2031-12-31"), (second.SigurId, "да")], vehicleDocs);
    }

    [Fact]
    public async Task InvalidInputIsRefused()
    {
        // A blank name, missing ids and a negative offset give SigurIntegrationException; a null
        // filter gives ArgumentNullException.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => docs.CreateAsync(new AdmissionDocumentBase { Name = " " }));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => docs.UpdateAsync(new AdmissionDocumentPattern { Name = "А" }));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => docs.GetAllAsyncPaging(-1, 10));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => docs.GetByEmployeeAsync(new Employee()));
        await Assert.ThrowsAsync<ArgumentNullException>(() => docs.GetByFilterAsync(null!));
        // A well-formed but unknown id is not refused up front; deleting it fails with a
        // SigurException carrying ObjectNotFound.
        var missing = await Assert.ThrowsAsync<SigurException>(() => docs.DeleteAsync(new AdmissionDocumentPattern { SigurId = 999_999 }));
        Assert.Equal(SigurErrorCode.ObjectNotFound, missing.ErrorCode);
    }
}
