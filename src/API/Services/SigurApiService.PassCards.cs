/*
 * Reads and writes pass cards through the Sigur API and keeps card-to-holder bindings in step.
 * Every read method and UpdatePassCard pass their results through WithHolder, which fills an empty
 * employee or vehicle on the holder from holderId. IsVehicleCard chooses between EmployeeCardRow
 * and VehicleCardRow when binding rows are built, and PostRowsAsync skips empty row sets.
 */
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Endpoints;
using Syberia.Integration.Sigur.API.Helpers;
using Syberia.Integration.Sigur.Application.Enums;

namespace Syberia.Integration.Sigur.API.Services;

internal sealed partial class SigurApiService
{
    /// <inheritdoc/>
    public async Task<IEnumerable<PassCardDTO>> GetAllPassCard() => WithHolders(await GetAsync<IEnumerable<PassCardDTO>>(PassCardEndpoints.GroupBase));

    /// <inheritdoc/>
    public async Task<IEnumerable<PassCardDTO>> GetAllPassCardsPaging(int offset, int limit) =>
        WithHolders(await GetAsync<IEnumerable<PassCardDTO>>(PassCardEndpoints.GroupBase + Paging(offset, limit)));

    /// <inheritdoc/>
    public async Task<PassCardDTO> GetPassCardById(int id) => WithHolder(await GetAsync<PassCardDTO>($"{PassCardEndpoints.GroupBase}/{id}"));

    /// <inheritdoc/>
    public Task<PassCardDTO> CreatePassCard(PassCardDTOBase pass) => PostAsync<PassCardDTO>(PassCardEndpoints.GroupBase, pass);

    /// <inheritdoc/>
    public Task AssociationCardsByVehicles(IEnumerable<PassCardDTO> passes) => PostRowsAsync(PassCardEndpoints.AssignVehicle, passes.Select(VehicleCardRow));

    /// <inheritdoc/>
    public Task AssociationCardsByEmployee(IEnumerable<PassCardDTO> passes) => PostRowsAsync(PassCardEndpoints.AssignEmployee, passes.Select(EmployeeCardRow));

    /// <inheritdoc/>
    public async Task UpdateTime(IEnumerable<PassCardDTO> passes)
    {
        // Splits the cards into vehicle and employee groups. A lookup returns an empty group for a
        // missing key, so a batch holding only one kind still works, and PostRowsAsync skips the
        // empty post.
        var byVehicle = passes.ToLookup(IsVehicleCard);
        await PostRowsAsync(PassCardEndpoints.AssignVehicle, byVehicle[true].Select(VehicleCardRow));
        await PostRowsAsync(PassCardEndpoints.AssignEmployee, byVehicle[false].Select(EmployeeCardRow));
        // Adds the sizes of both groups, which equals the number of cards passed in.
        _logger.LogInformation("Обновлён срок действия {Count} карт", byVehicle.Sum(g => g.Count()));
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<PassCardDTO>> GetPassCardDtOsByEmployee(EmployeeDTO employee) =>
        WithHolders(await GetLinkedAsync<PassCardDTO>(PassCardEndpoints.AssignEmployee, "employeeId", employee.Id, r => r.CardId, PassCardEndpoints.GroupBase));

    /// <inheritdoc/>
    public async Task<IEnumerable<PassCardDTO>> GetPassCardDtOsByVehicle(VehicleDTO vehicleDto) =>
        WithHolders(await GetLinkedAsync<PassCardDTO>(PassCardEndpoints.AssignVehicle, "vehicleId", vehicleDto.Id, r => r.CardId, PassCardEndpoints.GroupBase));

    /// <inheritdoc/>
    public async Task<IEnumerable<PassCardDTO>> DelelePassCardsByEmployee(IEnumerable<PassCardDTO> empPassCards)
    {
        // The list is enumerated twice below, once for the unbinding rows and once as the delete
        // body.
        var cards = empPassCards.ToList();
        // Employee bindings are removed first. The same cards are then posted to the collection
        // delete endpoint, and that response is returned.
        await PostRowsAsync(PassCardEndpoints.DeleteEmployeeBinding, cards.Select(EmployeeCardRow));
        _logger.LogInformation("Сняты привязки {Count} карт с сотрудников", cards.Count);
        return await PostAsync<List<PassCardDTO>>(PassCardEndpoints.DeleteCollection, cards);
    }

    /// <inheritdoc/>
    public async Task<PassCardDTO> UpdatePassCard(PassCardDTO passCard) => WithHolder(await PutAsync<PassCardDTO>($"{PassCardEndpoints.GroupBase}/{passCard.Id}", passCard));

    /// <inheritdoc/>
    public Task<bool> DeletePassCard(PassCardDTO passCard)
    {
        _logger.LogInformation("Удаление карты с ID {Id} из СКУД", passCard.Id);
        // DeleteAsync resolves to true whenever the request call returns, so this result is never
        // false.
        return DeleteAsync($"{PassCardEndpoints.GroupBase}/{passCard.Id}");
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<PassCardDTO>> TryGetPassCardDtOsByCodeKey(string codeKey) =>
        WithHolders((await GetAsync<IEnumerable<PassCardDTO>>(PassCardEndpoints.SearchCodeKey + Uri.EscapeDataString(codeKey)))
            .Where(c => string.Equals(c.Value, codeKey, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// Sigur называет владельца карты только holderId и type: сотрудник или автомобиль владельца получают этот id
    /// </summary>
    private static PassCardDTO WithHolder(PassCardDTO card)
    {
        // Only a holder with neither Employee nor Vehicle set is filled. A holder that already has
        // one of them, or a card without a CardHolder, is returned unchanged.
        if (card.CardHolder is { Employee: null, Vehicle: null } holder)
        {
            // Here a vehicle match can only come from type AUTO_OFFICIAL, because Vehicle is null.
            // For example, holderId 42 with type EMP yields Employee.Id 42. Any other type leaves
            // both empty.
            if (IsVehicleCard(card)) holder.Vehicle = new VehicleDTO { Id = holder.HolderId };
            else if (holder.Type == CardHolderTypes.EMP) holder.Employee = new EmployeeDTO { Id = holder.HolderId };
        }

        return card;
    }

    private static List<PassCardDTO> WithHolders(IEnumerable<PassCardDTO> cards) => cards.Select(WithHolder).ToList();

    /// <summary>
    /// True when the holder is typed AUTO_OFFICIAL or already has a Vehicle. A card with no
    /// CardHolder falls to the employee side.
    /// </summary>
    private static bool IsVehicleCard(PassCardDTO card) =>
        card.CardHolder is { Type: CardHolderTypes.AUTO_OFFICIAL } or { Vehicle: not null };

    /// <summary>
    /// HolderId serves as the employee id, and the row carries the card's validity period. A card
    /// with a null CardHolder throws here.
    /// </summary>
    private static UpdateEmployeeTimePassCard EmployeeCardRow(PassCardDTO card) =>
        new() { EmployeeId = card.CardHolder!.HolderId, CardId = card.Id, StartDate = card.StartDate, EndDate = card.EndDate };

    /// <summary>
    /// The vehicle counterpart of EmployeeCardRow, which sends HolderId as the vehicle id.
    /// </summary>
    private static UpdateVehicleTimePassCard VehicleCardRow(PassCardDTO card) =>
        new() { VehicleId = card.CardHolder!.HolderId, CardId = card.Id, StartDate = card.StartDate, EndDate = card.EndDate };
}
