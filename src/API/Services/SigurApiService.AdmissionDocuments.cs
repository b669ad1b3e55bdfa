/*
 * Admission document requests: listing and editing document patterns, filtered listing by entity,
 * required flag or name, and reading or replacing the documents bound to one employee or vehicle.
 * A holder's documents are binding rows that carry the holder id, the pattern id and a value.
 * Reading joins those rows onto the patterns. Replacing deletes the holder's current rows before
 * it posts new ones. The employee and vehicle variants differ only in the endpoints and holder
 * field name they pass to the shared private helpers.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Endpoints;
using Syberia.Integration.Sigur.Domain.Enums;

namespace Syberia.Integration.Sigur.API.Services;

internal sealed partial class SigurApiService
{
    /// <inheritdoc/>
    public Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetAllAdmissionDocumentsPaging(int offset, int limit) =>
        GetAsync<IReadOnlyCollection<AdmissionDocumentPatternDTO>>(AdmissionDocumentEndpoints.GroupBase + Paging(offset, limit));

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetEmployeesAdmissionDocuments() =>
        GetAdmissionDocumentFilter(new SigurQueryFilterAdmisGet { Entity = SigurQueryAdmissionDocumentEntity.EMPLOYEES });

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetVisitorsAdmissionDocuments() =>
        GetAdmissionDocumentFilter(new SigurQueryFilterAdmisGet { Entity = SigurQueryAdmissionDocumentEntity.VISITORS });

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetVehiclesAdmissionDocuments() =>
        GetAdmissionDocumentFilter(new SigurQueryFilterAdmisGet { Entity = SigurQueryAdmissionDocumentEntity.VEHICLES });

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetEmployeeAdmissionDocuments(EmployeeDTO employee) =>
        GetHolderDocumentsAsync(AdmissionDocumentEndpoints.Employee, "employeeId", employee.Id);

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetVehicleAdmissionDocuments(VehicleDTO vehicle) =>
        GetHolderDocumentsAsync(AdmissionDocumentEndpoints.Vehicle, "vehicleId", vehicle.Id);

    /// <inheritdoc/>
    public Task UpdateEmployeeAdmissionDocument(EmployeeDTO employeeDto, IReadOnlyCollection<AdmissionDocumentPatternDTO> admissionDocumentsDto) =>
        ReplaceHolderDocumentsAsync(AdmissionDocumentEndpoints.Employee, AdmissionDocumentEndpoints.DeleteEmployee, "employeeId", employeeDto.Id, admissionDocumentsDto);

    /// <inheritdoc/>
    public Task UpdateVehicleAdmissionDocument(VehicleDTO vehicle, IReadOnlyCollection<AdmissionDocumentPatternDTO> admissionDocumentsDto) =>
        ReplaceHolderDocumentsAsync(AdmissionDocumentEndpoints.Vehicle, AdmissionDocumentEndpoints.DeleteVehicle, "vehicleId", vehicle.Id, admissionDocumentsDto);

    /// <inheritdoc/>
    public async Task<AdmissionDocumentPatternDTO> DeleteAdmissionDocument(AdmissionDocumentPatternDTO admissionDocumentPatternDto)
    {
        // Deletes the pattern by its Id and returns the given object unchanged as the result.
        await DeleteAsync($"{AdmissionDocumentEndpoints.GroupBase}/{admissionDocumentPatternDto.Id}");
        _logger.LogInformation("Документ допуска с ID {Id} удалён из СКУД", admissionDocumentPatternDto.Id);
        return admissionDocumentPatternDto;
    }

    /// <inheritdoc/>
    public Task<AdmissionDocumentPatternDTO> CreateAdmissionDocument(AdmissionDocumentPatternDTO admissionDocumentPatternDto) =>
        PostAsync<AdmissionDocumentPatternDTO>(AdmissionDocumentEndpoints.GroupBase, admissionDocumentPatternDto);

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetAllAdmissionDocuments() =>
        GetAsync<IReadOnlyCollection<AdmissionDocumentPatternDTO>>(AdmissionDocumentEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetAdmissionDocumentFilter(SigurQueryFilterAdmisGet filter)
    {
        // Only the criteria that are set become query parameters; with none, the bare collection
        // path is requested. For example, Entity EMPLOYEES with Required true gives
        // ?entity=EMPLOYEES&required=true.
        var query = new List<string>();
        if (filter.Entity is { } entity) query.Add($"entity={entity}");
        // bool.ToString gives "True" or "False", so it is lowercased for the query.
        if (filter.Required is { } required) query.Add($"required={required.ToString().ToLowerInvariant()}");
        // The name is URL-escaped and sent as search; blank or whitespace-only names are ignored.
        if (!string.IsNullOrWhiteSpace(filter.Name)) query.Add($"search={Uri.EscapeDataString(filter.Name)}");
        return GetAsync<IReadOnlyCollection<AdmissionDocumentPatternDTO>>(
            AdmissionDocumentEndpoints.GroupBase + (query.Count == 0 ? string.Empty : "?" + string.Join('&', query)));
    }

    /// <inheritdoc/>
    public Task<AdmissionDocumentPatternDTO> UpdateAdmissionDocument(AdmissionDocumentPatternDTO admissionDocumentPatternDto) =>
        PutAsync<AdmissionDocumentPatternDTO>($"{AdmissionDocumentEndpoints.GroupBase}/{admissionDocumentPatternDto.Id}", admissionDocumentPatternDto);

    /// <summary>
    /// Привязывает документы к сотруднику или ТС: строки {holderField, admissionDocumentId, value}
    /// </summary>
    private Task PostDocumentRowsAsync(string endpoint, string holderField, int holderId, IEnumerable<(int Id, string? Value)> documents) =>
        PostRowsAsync(endpoint, documents.Select(d => new Dictionary<string, object?>
        {
            [holderField] = holderId,
            ["admissionDocumentId"] = d.Id,
            ["value"] = d.Value
        }));

    /// <summary>
    /// Документы сотрудника или ТС: шаблоны с заполненным значением из строк привязок
    /// </summary>
    private async Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>> GetHolderDocumentsAsync(string endpoint, string holderField, int holderId)
    {
        // Binding rows for this one holder, each naming a pattern id and the holder's value for
        // it.
        var rows = await GetRowsAsync<BindingRow>(endpoint, holderField, [holderId]);
        // Each distinct pattern id is loaded in one request; with no rows no request is sent and
        // the result is empty.
        var patterns = await GetByIdsAsync<AdmissionDocumentPatternDTO>(AdmissionDocumentEndpoints.GroupBase, rows.Select(r => r.AdmissionDocumentId));
        // Each pattern takes the value of the first row with its id, so if a pattern is bound
        // twice only the first value is kept.
        patterns.ForEach(p => p.Value = rows.First(r => r.AdmissionDocumentId == p.Id).Value);
        return patterns;
    }

    /// <summary>
    /// Заменяет документы сотрудника или ТС: удаляет прежние строки привязок и создаёт новые
    /// </summary>
    private async Task ReplaceHolderDocumentsAsync(
        string endpoint, string deleteEndpoint, string holderField, int holderId, IEnumerable<AdmissionDocumentPatternDTO> documents)
    {
        // The current rows are read as raw JSON and posted back unchanged to the delete endpoint,
        // so each existing binding is removed whatever fields it has; with no rows nothing is
        // posted.
        await PostRowsAsync(deleteEndpoint, (await GetRowsAsync<JsonElement>(endpoint, holderField, [holderId])).Cast<object>());
        // New rows are posted only after the deletion; an empty collection leaves the holder with
        // no documents.
        await PostDocumentRowsAsync(endpoint, holderField, holderId, documents.Select(d => (d.Id, d.Value)));
        _logger.LogInformation("Документы допуска обновлены для {HolderField} = {HolderId}", holderField, holderId);
    }
}
