/*
 * Tests the positions service against the stub. It covers create, lookup by id, list and name, and
 * single and batch update and delete. The batch methods drop blank names or non-positive ids
 * instead of throwing. The single-item methods throw SigurIntegrationException for the same input.
 */
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Model;
using Syberia.Integration.Sigur.Domain.Model.Base;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class PositionTests(SigurFixture sigur)
{
    private readonly IPositionsService positions = sigur.Get<IPositionsService>();

    [Fact]
    public async Task CreatedPositionIsReadBackByIdAllAndName()
    {
        // The eight-character prefix keeps the name search below from matching positions made by
        // other tests.
        var prefix = Guid.NewGuid().ToString("N")[..8];
        var created = await positions.CreatePosition(new PositionBase { Name = prefix + " Механик", Description = "цех" });
        await positions.CreatePosition(new PositionBase { Name = prefix + " Водитель" });

        var byId = (await positions.GetPositionById(created.SigurId))!;
        Assert.Equal((created.SigurId, prefix + " Механик", "цех"), (byId.SigurId, byId.Name, byId.Description));
        Assert.Contains(await positions.GetAllPositions(), p => p.SigurId == created.SigurId);
        // The search is partial and ignores case: a lower-case start of the word matches the first
        // position but not the second one with the same prefix.
        Assert.Equal([created.SigurId], (await positions.GetPositionsByName(prefix + " мех")).Select(p => p.SigurId));
    }

    [Fact]
    public async Task CreatesManySkippingEmptyNames()
    {
        // The blank name is dropped, and the remaining positions keep their input order.
        var created = await positions.CreatePositions([new() { Name = "Слесарь" }, new() { Name = " " }, new() { Name = "Токарь" }]);

        Assert.Equal(["Слесарь", "Токарь"], created.Select(p => p.Name));
        Assert.All(created, p => Assert.True(p.SigurId > 0));
        // A batch with only blank names returns an empty result instead of throwing.
        Assert.Empty(await positions.CreatePositions([new() { Name = "" }]));
    }

    [Fact]
    public async Task UpdatesOneAndManySkippingBadIds()
    {
        var created = (await positions.CreatePositions([new() { Name = "Сварщик" }, new() { Name = "Маляр" }])).ToList();

        created[0].Description = "старший";
        Assert.Equal("старший", (await positions.UpdatePosition(created[0])).Description);

        created.ForEach(p => p.Name += " (новый)");
        // The appended position with id 0 is skipped, so only the two real ids come back.
        var updated = await positions.UpdatePositions(created.Append(new Position { SigurId = 0, Name = "Нет" }));
        Assert.Equal(created.Select(p => p.SigurId), updated.Select(p => p.SigurId));
        Assert.Equal("Маляр (новый)", (await positions.GetPositionById(created[1].SigurId))!.Name);
        // A batch holding only a bad id yields an empty result.
        Assert.Empty(await positions.UpdatePositions([new Position { SigurId = -1 }]));
    }

    [Fact]
    public async Task DeletesOneAndManySkippingBadIds()
    {
        var created = (await positions.CreatePositions([new() { Name = "А" }, new() { Name = "Б" }, new() { Name = "В" }])).ToList();

        Assert.True(await positions.DeletePosition(created[0]));
        // The id-0 item is skipped, and the result lists the two deleted positions in input order.
        var deleted = await positions.DeletePositions(created.Skip(1).Append(new Position { SigurId = 0 }));

        Assert.Equal(created.Skip(1).Select(p => p.SigurId), deleted.Select(p => p.SigurId));
        Assert.Empty((await positions.GetAllPositions()).Select(p => p.SigurId).Intersect(created.Select(p => p.SigurId)));
        // A position with a default id is skipped, which leaves nothing to delete.
        Assert.Empty(await positions.DeletePositions([new Position()]));
    }

    [Fact]
    public async Task InvalidInputIsRefused()
    {
        await Assert.ThrowsAsync<SigurIntegrationException>(() => positions.CreatePosition(new PositionBase { Name = " " }));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => positions.GetPositionById(0));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => positions.UpdatePosition(new Position { Name = "Нет" }));
        await Assert.ThrowsAsync<SigurIntegrationException>(() => positions.DeletePosition(new Position { SigurId = -1 }));
        // A blank search returns nothing, unlike the single-item methods above, which throw.
        Assert.Empty(await positions.GetPositionsByName(" "));
    }
}
