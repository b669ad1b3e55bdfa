/*
 * Access rule requests: reads, creation, update and deletion of rules by id, reading the rules
 * bound to an employee or vehicle and the employees or vehicles bound to a rule, and posting
 * binding rows that sign rules to holders or unsign them. Linked reads first fetch binding rows by
 * one field and then load the entities on the other side by the ids found in those rows, with
 * duplicates removed. Signing and unsigning build the cross product of holders and rules, one row
 * per pair, and post nothing when it is empty.
 */
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Endpoints;

namespace Syberia.Integration.Sigur.API.Services;

internal sealed partial class SigurApiService
{
    /// <inheritdoc/>
    public Task<AccessRuleDTO> GetAccessRuleById(int id) => GetAsync<AccessRuleDTO>($"{AccessRuleEndpoints.GroupBase}/{id}");

    /// <inheritdoc/>
    public Task<IEnumerable<AccessRuleDTO>> GetAllAccessRules() => GetAsync<IEnumerable<AccessRuleDTO>>(AccessRuleEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<AccessRuleDTO> CreateAccessRule(AccessRuleBaseDTO accessRule) => PostAsync<AccessRuleDTO>(AccessRuleEndpoints.GroupBase, accessRule);

    /// <inheritdoc/>
    public Task<bool> DeleteAccessRule(int accessRuleId)
    {
        // The entry is logged before the request, so it appears even when the deletion then fails.
        _logger.LogInformation("Удаление правила доступа с ID {Id} из СКУД", accessRuleId);
        // DeleteAsync returns true whenever the request completes without throwing; there is no
        // path that returns false.
        return DeleteAsync($"{AccessRuleEndpoints.GroupBase}/{accessRuleId}");
    }

    /// <inheritdoc/>
    public Task<IEnumerable<AccessRuleDTO>> GetAccessRulesForEmployeeId(int employeeId) =>
        GetLinkedAsync<AccessRuleDTO>(AccessRuleEndpoints.Employee, "employeeId", employeeId, r => r.AccessRuleId, AccessRuleEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<IEnumerable<AccessRuleDTO>> GetAccessRulesForVehicleId(int employeeId) =>
        GetLinkedAsync<AccessRuleDTO>(AccessRuleEndpoints.Vehicle, "vehicleId", employeeId, r => r.AccessRuleId, AccessRuleEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<AccessRuleDTO> UpdateAccessRule(AccessRuleDTO accessRule) =>
        PutAsync<AccessRuleDTO>($"{AccessRuleEndpoints.GroupBase}/{accessRule.Id}", accessRule);

    /// <inheritdoc/>
    public Task<IEnumerable<EmployeeDTO>> GetEmployeesByAccessRuleId(int ruleId) =>
        GetLinkedAsync<EmployeeDTO>(AccessRuleEndpoints.Employee, "accessRuleId", ruleId, r => r.EmployeeId, EmployeeEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<IEnumerable<VehicleDTO>> GetVehiclesByAccessRuleId(int ruleId) =>
        GetLinkedAsync<VehicleDTO>(AccessRuleEndpoints.Vehicle, "accessRuleId", ruleId, r => r.VehicleId, VehicleEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task UnsignAccessRulesByEmployeeIds(int[] employeeIds, int[] accessRuleIds) =>
        PostRowsAsync(AccessRuleEndpoints.EmployeeUnsigned, employeeIds.SelectMany(e => accessRuleIds.Select(r => new { employeeId = e, accessRuleId = r })));

    /// <inheritdoc/>
    public Task UnsignAccessRuleFromVehicles(int[] vehilcesIds, int[] accessRuleIds) =>
        PostRowsAsync(AccessRuleEndpoints.VehicleUnsigned, vehilcesIds.SelectMany(v => accessRuleIds.Select(r => new { vehicleId = v, accessRuleId = r })));

    /// <inheritdoc/>
    public Task SignAccessRulesByEmployeeIds(int[] employeeIds, int[] accessRuleIds) =>
        PostRowsAsync(AccessRuleEndpoints.Employee, employeeIds.SelectMany(e => accessRuleIds.Select(r => new { employeeId = e, accessRuleId = r })));

    /// <inheritdoc/>
    public Task SignAccessRulesByVehiclesIds(int[] vehilcesIds, int[] accessRuleIds) =>
        PostRowsAsync(AccessRuleEndpoints.Vehicle, vehilcesIds.SelectMany(v => accessRuleIds.Select(r => new { vehicleId = v, accessRuleId = r })));
}
