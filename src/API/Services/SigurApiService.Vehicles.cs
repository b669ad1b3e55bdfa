/*
 * Vehicle operations for the Sigur client, each forwarding to the shared GET/POST/PUT/DELETE
 * helpers with a vehicle endpoint. Creation stamps the department onto the vehicle, posts it, then
 * attaches admission documents to the returned id. Removing vehicle passes first unbinds the cards
 * from vehicles, then deletes the cards themselves.
 */
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Endpoints;

namespace Syberia.Integration.Sigur.API.Services;

internal sealed partial class SigurApiService
{
    /// <inheritdoc/>
    public async Task<VehicleDTO> CreateVehicle(VehicleDTOBase vehicle, DepartmentDTO department, IEnumerable<AdmissionDocumentDTO>? admissionDocumentsDtos = null)
    {
        // This overwrites the department fields on the caller's object, so the passed vehicle is
        // changed by the call.
        vehicle.DepartamentId = department.Id;
        vehicle.DepartmentName = department.Name;
        var created = await PostAsync<VehicleDTO>(VehicleEndpoints.GroupBase, vehicle);
        _logger.LogInformation("ТС создано в СКУД с ID {Id} в подразделении {DepartmentId}", created.Id, department.Id);
        if (admissionDocumentsDtos is not null)
        {
            // This runs only after creation because it needs created.Id, so if it fails the
            // vehicle already exists. Each document contributes its Id and Value.
            await PostDocumentRowsAsync(AdmissionDocumentEndpoints.Vehicle, "vehicleId", created.Id, admissionDocumentsDtos.Select(d => (d.Id, d.Value)));
        }

        return created;
    }

    /// <inheritdoc/>
    public Task<IEnumerable<VehicleDTO>> CreateVehicles(IEnumerable<VehicleDTOBase> vehicles) =>
        PostAsync<IEnumerable<VehicleDTO>>(VehicleEndpoints.Create, vehicles.ToList());

    /// <inheritdoc/>
    public Task<VehicleDTO> GetVehicleById(int id) => GetAsync<VehicleDTO>($"{VehicleEndpoints.GroupBase}/{id}");

    /// <inheritdoc/>
    public Task<IEnumerable<VehicleDTO>> GetAllVehicles() => GetAsync<IEnumerable<VehicleDTO>>(VehicleEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<VehicleDTO>> GetAllVehiclesPaging(int offset, int limit) =>
        GetAsync<IReadOnlyCollection<VehicleDTO>>(VehicleEndpoints.GroupBase + Paging(offset, limit));

    /// <inheritdoc/>
    public Task<bool> DeleteVehicle(VehicleDTO vehicle)
    {
        _logger.LogInformation("Удаление ТС с ID {Id} из СКУД", vehicle.Id);
        return DeleteAsync($"{VehicleEndpoints.GroupBase}/{vehicle.Id}");
    }

    /// <inheritdoc/>
    public Task<IEnumerable<VehicleDTO>> DeleteVehicles(IEnumerable<VehicleDTO> vehicles) =>
        PostAsync<IEnumerable<VehicleDTO>>(VehicleEndpoints.Delete, vehicles.ToList());

    /// <inheritdoc/>
    public Task<VehicleDTO> UpdateVehicle(VehicleDTO vehicleDto) => PutAsync<VehicleDTO>($"{VehicleEndpoints.GroupBase}/{vehicleDto.Id}", vehicleDto);

    /// <inheritdoc/>
    public async Task<IEnumerable<PassCardDTO>> DeleteVehiclePasses(IEnumerable<PassCardDTO> vehiclePassesDto)
    {
        // The cards are materialized once so both requests and the logged count use the same
        // cards.
        var cards = vehiclePassesDto.ToList();
        await PostRowsAsync(VehicleEndpoints.DeleteBinding, cards.Select(VehicleCardRow));
        _logger.LogInformation("Сняты привязки {Count} карт с ТС", cards.Count);
        // The returned list is whatever the card deletion endpoint replies with.
        return await PostAsync<List<PassCardDTO>>(PassCardEndpoints.DeleteCollection, cards);
    }
}
