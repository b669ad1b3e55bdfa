/*
 * Runs pass-card scenarios against the in-process Sigur stub through the card service. Cards are
 * created, bound to an employee or vehicle, re-dated, blocked and deleted, and each result is read
 * back by id. Every test builds its own holders and random codes, because all classes in the
 * collection share one stub. Together the tests pin down which failures come back as
 * SigurIntegrationException and which as SigurException with a server error code.
 */
using Syberia.Integration.Sigur.API.DTO.Base;
using Syberia.Integration.Sigur.API.Interfaces;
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
public class PassCardTests(SigurFixture sigur)
{
    /// <summary>
    /// Every test card uses this one-year validity window, so read-back dates can be compared
    /// exactly.
    /// </summary>
    private static readonly DateTime Start = new(2030, 1, 1), End = new(2031, 1, 1);
    private readonly IPassCardService cards = sigur.Get<IPassCardService>();

    /// <summary>
    /// Сотрудник и автомобиль в новом подразделении
    /// </summary>
    internal static async Task<(Employee Emp, Vehicle Car, Department Dep)> Holders(SigurFixture sigur)
    {
        // The six-character prefix keeps department, employee and plate names unique across tests
        // that share the stub.
        var prefix = Guid.NewGuid().ToString("N")[..6];
        var dep = await sigur.Get<IDepartmentService>().AddDepartment(new DepartmentBase { Name = prefix + " Отдел" });
        var emp = await sigur.Get<IEmployeesService>().CreateEmployee(new EmployeeBase { Name = prefix + " Иванов Иван" }, dep);
        var car = await sigur.Get<IVehicleService>().CreateVehicle(new VehicleBase { lpNumber = "А" + prefix }, dep);
        return (emp, car, dep);
    }

    /// <summary>
    /// The default code is the first 12 hex characters of a new Guid. This makes duplicate-code
    /// errors unlikely unless a test passes a code on purpose.
    /// </summary>
    private Task<PassCard> NewCard(string? code = null) =>
        cards.CreatePassCard(new PassCardBase { FormattedCodeKey = code ?? Guid.NewGuid().ToString("N")[..12], FormatType = PassCardFormatType.W58, StartDate = Start, ExpirationDate = End });

    /// <summary>
    /// The dates are reset to the shared window before binding. The card is then read back by id,
    /// so the caller sees the holder as the server stored it.
    /// </summary>
    private async Task<PassCard> Bound(PassCard card, Employee? emp = null, Vehicle? car = null)
    {
        (card.StartDate, card.ExpirationDate) = (Start, End);
        // A vehicle takes precedence when one is given; otherwise the employee is used, so a
        // caller must pass one of the two.
        await (car is null ? cards.TryAssociationByEmployee(card, emp!) : cards.TryAssociationByVehicle(card, car));
        return (await cards.TryGetPassCardById(card.SigurId))!;
    }

    [Fact]
    public async Task CreatedCardIsReadBackById()
    {
        var code = Guid.NewGuid().ToString("N")[..12];
        var card = await NewCard(code);

        // The card is read back by id so that the assertions check what the server stored, not the
        // object returned on create.
        var byId = (await cards.TryGetPassCardById(card.SigurId))!;
        Assert.True(card.SigurId > 0);
        Assert.Equal((card.SigurId, code, PassCardFormatType.W58, false), (byId.SigurId, byId.FormattedCodeKey, byId.FormatType, byId.IsGuest));
        Assert.Equal((Start, End), (byId.StartDate, byId.ExpirationDate));
        Assert.Null(byId.CardHolder);
    }

    [Fact]
    public async Task AllAndPagingCoverAllCards()
    {
        await NewCard();
        // карта, заведённая в Sigur с форматом, которого нет в PassCardFormatType
        var foreign = await sigur.Get<ISigurApiService>().CreatePassCard(new PassCardDTOBase { Value = Guid.NewGuid().ToString("N"), FormattedValue = "026,12345", FormatType = "W26" });
        var all = (await cards.GetAllPassCards()).ToDictionary(c => c.SigurId);
        // A format string that is missing from the enum maps to Unkown, while the formatted value
        // is kept as given.
        Assert.Equal((PassCardFormatType.Unkown, "026,12345"), (all[foreign.Id].FormatType, all[foreign.Id].FormattedCodeKey));

        var firstPage = await cards.GetAllPassCardsPaging(0, 1);
        // The test expects a count of zero to return every card after the offset. Together with
        // the first page, this must match GetAllPassCards in the same order.
        var rest = await cards.GetAllPassCardsPaging(1, 0);

        Assert.Single(firstPage);
        Assert.Equal(all.Keys, firstPage.Concat(rest).Select(c => c.SigurId));
    }

    [Fact]
    public async Task FoundByCodeKeyAndDuplicateCodeIsRefused()
    {
        var card = await NewCard();
        // The second code extends the first, so the lookup below must match codes exactly and not
        // by prefix.
        var longer = await NewCard(card.FormattedCodeKey + "5");

        Assert.DoesNotContain(await cards.TryGetPassCardsByCodeKey(card.FormattedCodeKey), c => c.SigurId == longer.SigurId);
        Assert.Equal([card.SigurId], (await cards.TryGetPassCardsByCodeKey(card.FormattedCodeKey)).Select(c => c.SigurId));
        Assert.Empty(await cards.TryGetPassCardsByCodeKey(Guid.NewGuid().ToString("N")));
        var duplicate = await Assert.ThrowsAsync<SigurException>(() => NewCard(card.FormattedCodeKey));
        // The server may report a repeated code with either of these two error codes, so both are
        // accepted.
        Assert.Contains(duplicate.ErrorCode, new[] { SigurErrorCode.DuplicateCodeKey, SigurErrorCode.DuplicateObject });
    }

    [Fact]
    public async Task BindsToEmployeeAndVehicleAndReadsHolderCardsBack()
    {
        var (emp, car, _) = await Holders(sigur);
        var empCard = await Bound(await NewCard(), emp);
        var carCard = await Bound(await NewCard(), car: car);

        Assert.Equal((emp.SigurId, Start, End), (empCard.CardHolder!.SigurId, empCard.StartDate, empCard.ExpirationDate));
        Assert.Equal(car.SigurId, carCard.CardHolder!.SigurId);
        Assert.Equal([empCard.SigurId], (await cards.GetPassCardsByEmployee(emp)).Select(c => c.SigurId));
        Assert.Equal([carCard.SigurId], (await cards.GetPassCardsByVehicle(car)).Select(c => c.SigurId));

        // Binding a card again to the holder it already has is refused as an integration error.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.TryAssociationByEmployee(empCard, emp));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.TryAssociationByVehicle(carCard, car));
        // Binding an employee's card to a vehicle is refused by the server with DuplicateObject.
        var taken = await Assert.ThrowsAsync<SigurException>(() => cards.TryAssociationByVehicle(empCard, car));
        Assert.Equal(SigurErrorCode.DuplicateObject, taken.ErrorCode);
    }

    [Fact]
    public async Task UpdatesCard()
    {
        var card = await NewCard();
        card.FormattedCodeKey += "7";
        card.FormatType = PassCardFormatType.W34;

        var updated = await cards.UpdatePassCard(card);

        Assert.Equal((card.FormattedCodeKey, PassCardFormatType.W34), (updated.FormattedCodeKey, updated.FormatType));
        var byId = (await cards.TryGetPassCardById(card.SigurId))!;
        Assert.Equal((card.FormattedCodeKey, PassCardFormatType.W34), (byId.FormattedCodeKey, byId.FormatType));
    }

    [Fact]
    public async Task UpdatesTimeOfOneAndMany()
    {
        var (emp, car, _) = await Holders(sigur);
        var one = await Bound(await NewCard(), emp);
        var two = await Bound(await NewCard(), emp);
        var three = await Bound(await NewCard(), car: car);

        one.ExpirationDate = End.AddDays(1);
        await cards.UpdateTimePassCard(one);
        Assert.Equal(End.AddDays(1), (await cards.TryGetPassCardById(one.SigurId))!.ExpirationDate);

        foreach (var c in new[] { two, three }) (c.StartDate, c.ExpirationDate) = (Start.AddDays(2), End.AddDays(2));
        // The bare card with id 1 has no dates or holder. The batch skips it and still updates the
        // other two.
        await cards.UpdateTimePassCards([two, three, new PassCard { SigurId = 1 }]);
        foreach (var c in new[] { two, three })
        {
            var read = (await cards.TryGetPassCardById(c.SigurId))!;
            // The time update must not detach the holder, so each holder id is compared with the
            // one the card had before.
            Assert.Equal((Start.AddDays(2), End.AddDays(2), c.CardHolder!.SigurId), (read.StartDate, read.ExpirationDate, read.CardHolder!.SigurId));
        }

        // An expiration before the start date makes the single update fail.
        one.ExpirationDate = Start.AddDays(-1);
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.UpdateTimePassCard(one));
        // A batch with no card that can be updated throws, instead of returning quietly.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.UpdateTimePassCards([new PassCard { SigurId = 1 }]));
    }

    [Fact]
    public async Task BlockNowMovesEndDateToNow()
    {
        var (_, car, _) = await Holders(sigur);
        var card = await Bound(await NewCard(), car: car);

        await cards.BlockPassCardNow(card);

        var read = (await cards.TryGetPassCardById(card.SigurId))!;
        // The stored end date is converted to UTC and must fall within the last minute.
        Assert.InRange(read.ExpirationDate.ToUniversalTime(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        // Blocking changes only the end date; the start date and the holder stay as they were.
        Assert.Equal((Start, car.SigurId), (read.StartDate, read.CardHolder!.SigurId));
    }

    [Fact]
    public async Task DeleteIsRefusedWhileCardHasHolder()
    {
        var (emp, _, _) = await Holders(sigur);
        var free = await NewCard();
        var held = await Bound(await NewCard(), emp);

        Assert.True(await cards.DeletePassCard(free));
        // Deleting a card that still has a holder throws, and the card stays readable.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.DeletePassCard(held));
        Assert.DoesNotContain(await cards.GetAllPassCards(), c => c.SigurId == free.SigurId);
        Assert.NotNull(await cards.TryGetPassCardById(held.SigurId));
    }

    [Fact]
    public async Task DeletesEmployeeCards()
    {
        var (emp, _, _) = await Holders(sigur);
        await Bound(await NewCard(), emp);
        await Bound(await NewCard(), emp);
        // The list is read from the server, so the holder data on each card is present for the
        // delete call.
        var held = (await cards.GetPassCardsByEmployee(emp)).ToList();

        var deleted = await cards.DeleteEmployeePassCards(held);

        // The deleted cards are returned in the same order they were passed in.
        Assert.Equal(held.Select(c => c.SigurId), deleted.Select(c => c.SigurId));
        Assert.Empty(await cards.GetPassCardsByEmployee(emp));
        Assert.DoesNotContain(await cards.GetAllPassCards(), c => held.Any(h => h.SigurId == c.SigurId));
        var unbound = await NewCard();
        // A card with no employee holder cannot go through this method.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.DeleteEmployeePassCards([unbound]));
    }

    [Fact]
    public async Task CreatesGuestPassForEmployeeAndVehicle()
    {
        var (emp, car, _) = await Holders(sigur);
        var guests = await sigur.Get<IDepartmentService>().AddDepartment(new DepartmentBase { Name = "Гости" });

        // A guest pass is issued once for an employee holder and once for a vehicle holder. The
        // CardHolder id is the holder's own id in each case.
        foreach (var holder in new[] { new CardHolder { SigurId = emp.SigurId, Employee = emp }, new CardHolder { SigurId = car.SigurId, Vehicle = car } })
        {
            var code = Guid.NewGuid().ToString("N")[..12];
            var pass = await cards.CreateGuestPass(guests, new PassCardBase
            {
                FormattedCodeKey = code, FormatType = PassCardFormatType.UID, StartDate = Start, ExpirationDate = End, CardHolder = holder
            });

            // The returned pass keeps the code, format, dates and holder, and is flagged as a
            // guest.
            Assert.Equal((code, PassCardFormatType.UID, true, Start, End, holder.SigurId),
                (pass.FormattedCodeKey, pass.FormatType, pass.IsGuest, pass.StartDate, pass.ExpirationDate, pass.CardHolder!.SigurId));
        }

        // Issuing a guest pass also moves each holder into the guest department.
        Assert.Equal(guests.SigurId, (await sigur.Get<IEmployeesService>().GetEmployeeById(emp.SigurId))!.DepartmentId);
        Assert.Equal(guests.SigurId, (await sigur.Get<IVehicleService>().GetVehicleById(car.SigurId))!.DepartmentId);
        // A pass without a holder cannot become a guest pass.
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.CreateGuestPass(guests, new PassCardBase { FormattedCodeKey = "1" }));
    }

    [Fact]
    public async Task CardReadsHolderAccessPointsAndRules()
    {
        var (emp, car, _) = await Holders(sigur);
        // The test takes the first two non-folder points from the stub and assumes at least two
        // exist.
        var points = (await sigur.Get<IAccessPointsService>().GetAccessPoints()).Where(p => !p.IsFolder).Take(2).Select(p => p.SigurId).ToArray();
        var rules = sigur.Get<IAccessRulesService>();
        var rule = await rules.TryCreateAccessRule(new AccessRuleBase { Name = "Правило " + emp.SigurId });
        await sigur.Get<IAccessPointsService>().AssociateAccessPointsWithEmployeeByIds(emp.SigurId, points);
        // The vehicle gets only the first point, so the two holders' card results can be told
        // apart.
        await sigur.Get<IAccessPointsService>().AssociateAccessPointsWithVehicleByIds(car.SigurId, points[..1]);
        await rules.AddEmployeeToAccessRuleByIds(emp.SigurId, [rule.SigurId]);
        var empCard = await Bound(await NewCard(), emp);
        var carCard = await Bound(await NewCard(), car: car);

        // A card's access points are its holder's points, returned in the order they were
        // assigned.
        Assert.Equal(points, (await cards.GetAccessPoints(empCard)).Select(p => p.SigurId));
        Assert.Equal(points[..1], (await cards.GetAccessPoints(carCard)).Select(p => p.SigurId));
        Assert.Equal([rule.SigurId], (await cards.GetAccessRules(empCard)).Select(r => r.SigurId));
        // The vehicle was given no rule, so its card has none.
        Assert.Empty(await cards.GetAccessRules(carCard));
        // A card without a holder has no access points to report, and asking for them throws.
        await Assert.ThrowsAsync<SigurIntegrationException>(async () => await cards.GetAccessPoints(await NewCard()));
    }

    [Fact]
    public async Task InvalidInputIsRefused()
    {
        // The card has no SigurId set, so every method that needs a stored card must refuse it.
        var noId = new PassCard { FormattedCodeKey = "1" };
        var emp = new Employee { SigurId = 1 };
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.CreatePassCard(new PassCardBase { FormattedCodeKey = " " }));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.TryGetPassCardsByCodeKey(""));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.GetAllPassCardsPaging(-1, 10));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.TryAssociationByEmployee(noId, emp));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.TryAssociationByEmployee(new PassCard { SigurId = 1 }, new Employee()));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.GetPassCardsByVehicle(new Vehicle()));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.UpdatePassCard(noId));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.BlockPassCardNow(noId));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => cards.CreateGuestPass(new Department { SigurId = 0 }, new PassCardBase { CardHolder = new CardHolder() }));
        // Unlike the cases above, a positive id that the server does not know fails with
        // SigurException carrying ObjectNotFound.
        Assert.Equal(SigurErrorCode.ObjectNotFound, (await Assert.ThrowsAsync<SigurException>(() => cards.TryGetPassCardById(999_999))).ErrorCode);
    }
}
