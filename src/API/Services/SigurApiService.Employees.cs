/*
 * Employee and position requests: counting, paged and filtered listing, search by tab number, name
 * or card code, reads, writes and deletes by id, blocking, and single or bulk position changes.
 * Creating an employee can also bind admission documents in the same call, once the employee
 * exists and has an id. Blocking and unblocking are ordinary updates that set IsBlocked on the
 * given object and send it back. Lookup by card code goes through the pass cards to find an
 * employee holder, then loads that employee by id.
 */
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Endpoints;
using Syberia.Integration.Sigur.Application.Enums;

namespace Syberia.Integration.Sigur.API.Services;

internal sealed partial class SigurApiService
{
    /// <inheritdoc/>
    public async Task<int> GetEmployeesCount() => (await GetAsync<GettingEmpCountResponse>(EmployeeEndpoints.Count)).EmployeeCount;

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<EmployeeDTO>> GetAllEmployeesPaging(int offset, int limit) =>
        GetAsync<IReadOnlyCollection<EmployeeDTO>>(EmployeeEndpoints.GroupBase + Paging(offset, limit));

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<EmployeeDTO>> GetEmployeeByTabNumber(string tabNumber) =>
        GetAsync<IReadOnlyCollection<EmployeeDTO>>($"{EmployeeEndpoints.GroupBase}?tabId={Uri.EscapeDataString(tabNumber)}");

    /// <inheritdoc/>
    public async Task<EmployeeDTO> CreateEmployee(EmployeeDTOBase employee, IEnumerable<AdmissionDocumentDTO>? allowDocumentsDto = null)
    {
        // The employee is created first, because the document rows need the new Id.
        var created = await PostAsync<EmployeeDTO>(EmployeeEndpoints.GroupBase, employee);
        _logger.LogInformation("Сотрудник создан в СКУД с ID {Id}", created.Id);
        // A null sequence skips document binding; an empty one also sends nothing, since
        // PostRowsAsync drops empty sets.
        if (allowDocumentsDto is not null)
        {
            // Each document becomes one row with employeeId, admissionDocumentId and value.
            await PostDocumentRowsAsync(AdmissionDocumentEndpoints.Employee, "employeeId", created.Id, allowDocumentsDto.Select(d => (d.Id, d.Value)));
        }

        // The object comes from the create response; binding documents does not change it.
        return created;
    }

    /// <inheritdoc/>
    public Task<EmployeeDTO> GetEmployeeById(int Id) => GetAsync<EmployeeDTO>($"{EmployeeEndpoints.GroupBase}/{Id}");

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<EmployeeDTO>> GetEmployeeByName(string name) =>
        GetAsync<IReadOnlyCollection<EmployeeDTO>>($"{EmployeeEndpoints.GroupBase}?search={Uri.EscapeDataString(name)}");

    /// <inheritdoc/>
    public async Task<EmployeeDTO> GetEmployeeByCodeKey(string codeKey)
    {
        // Takes the first card whose holder type is EMP; if no card matches, or the chosen card
        // has no holder, it throws SigurException with ObjectNotFound.
        var holder = (await TryGetPassCardDtOsByCodeKey(codeKey))
            .FirstOrDefault(c => c.CardHolder?.Type == CardHolderTypes.EMP)
            ?.CardHolder ?? throw new SigurException(SigurErrorCode.ObjectNotFound);
        // A second request loads the full employee by the holder's id.
        return await GetEmployeeById(holder.HolderId);
    }

    /// <inheritdoc/>
    public Task<IReadOnlyCollection<EmployeeDTO>> GetAllEmployees() => GetAsync<IReadOnlyCollection<EmployeeDTO>>(EmployeeEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<bool> BlockEmployee(EmployeeDTO employee) => SetBlockedAsync(employee, true);

    /// <inheritdoc/>
    public Task<bool> UnBlockEmployee(EmployeeDTO employee) => SetBlockedAsync(employee, false);

    /// <inheritdoc/>
    public Task<EmployeeDTO> UpdateEmployee(EmployeeDTO employee) => PutAsync<EmployeeDTO>($"{EmployeeEndpoints.GroupBase}/{employee.Id}", employee);

    /// <inheritdoc/>
    public Task<bool> DeleteEmployee(EmployeeDTO employee)
    {
        // The entry is logged before the request, so it appears even when the deletion fails.
        _logger.LogInformation("Удаление сотрудника с ID {Id} из СКУД", employee.Id);
        return DeleteAsync($"{EmployeeEndpoints.GroupBase}/{employee.Id}");
    }

    /// <inheritdoc/>
    public Task<IEnumerable<EmployeeDTO>> GetFilteredEmployees(IEmployeeFilter filter) =>
        GetAsync<IEnumerable<EmployeeDTO>>(EmployeeEndpoints.GroupBase + filter.BuildQuery());

    /// <inheritdoc/>
    public Task<IEnumerable<PositionDto>> GetPositionsByName(PositionDTOBase position) =>
        GetAsync<IEnumerable<PositionDto>>($"{PositionEndpoints.GroupBase}?search={Uri.EscapeDataString(position.Name ?? string.Empty)}");

    /// <inheritdoc/>
    public Task<PositionDto> AddPosition(PositionDTOBase position) => PostAsync<PositionDto>(PositionEndpoints.GroupBase, position);

    /// <inheritdoc/>
    public Task<PositionDto> UpdatePosition(PositionDto position) => PutAsync<PositionDto>($"{PositionEndpoints.GroupBase}/{position.Id}", position);

    /// <inheritdoc/>
    public Task<IEnumerable<PositionDto>> GetPositions() => GetAsync<IEnumerable<PositionDto>>(PositionEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<IEnumerable<PositionDto>> CreateProfessions(IEnumerable<PositionDTOBase> positions) =>
        PostAsync<IEnumerable<PositionDto>>(PositionEndpoints.Create, positions.ToList());

    /// <inheritdoc/>
    public Task<IEnumerable<PositionDto>> DeleteProfessions(IEnumerable<PositionDto> positionsToDeleteSigurDTOs) =>
        PostAsync<IEnumerable<PositionDto>>(PositionEndpoints.Delete, positionsToDeleteSigurDTOs.ToList());

    /// <inheritdoc/>
    public Task<bool> DeleteProfession(PositionDto positionToDelete)
    {
        // The entry is logged before the request; the result is true whenever the request
        // completes without throwing.
        _logger.LogInformation("Удаление должности с ID {Id} из СКУД", positionToDelete.Id);
        return DeleteAsync($"{PositionEndpoints.GroupBase}/{positionToDelete.Id}");
    }

    /// <inheritdoc/>
    public Task<PositionDto> GetPositionById(int Id) => GetAsync<PositionDto>($"{PositionEndpoints.GroupBase}/{Id}");

    /// <inheritdoc/>
    public Task<IEnumerable<PositionDto>> UpdatePositions(IEnumerable<PositionDto> positions) =>
        PostAsync<IEnumerable<PositionDto>>(PositionEndpoints.Update, positions.ToList());

    private async Task<bool> SetBlockedAsync(EmployeeDTO employee, bool isBlocked)
    {
        // This changes the caller's object, so IsBlocked stays changed even if the update then
        // fails.
        employee.IsBlocked = isBlocked;
        // The whole employee is sent by PUT to its item path, and the response is discarded.
        await UpdateEmployee(employee);
        _logger.LogInformation("Сотрудник с ID {Id}: блокировка {IsBlocked}", employee.Id, isBlocked);
        // True is returned once the update completes; there is no path that returns false.
        return true;
    }
}
