/*
 * Access point requests of the Sigur API service: reads of points and folders, and creation or
 * removal of binding rows that link points to employees, vehicles or access rules. Reads by holder
 * go through GetLinkedAsync, which first fetches binding rows filtered by the holder field and
 * then loads the points whose ids those rows name. Writes post one anonymous row per pair to a
 * bindings endpoint, and removal posts the same rows to a separate delete endpoint. Assigning
 * points to rules or removing them ends by reloading the points together with their current rule
 * ids.
 */
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Endpoints;

namespace Syberia.Integration.Sigur.API.Services;

internal sealed partial class SigurApiService
{
    /// <inheritdoc/>
    public Task<IEnumerable<AccessPointDTO>> GetAccessPoints() => GetAsync<IEnumerable<AccessPointDTO>>(AccessPointEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<AccessPointDTO> GetAccessPointById(int id) => GetAsync<AccessPointDTO>($"{AccessPointEndpoints.GroupBase}/{id}");

    /// <inheritdoc/>
    public Task<IEnumerable<AccessPointDTO>> GetHierarchyAccessPointsFolders() => GetAsync<IEnumerable<AccessPointDTO>>(AccessPointEndpoints.HierarchyBase);

    /// <inheritdoc/>
    public Task<IEnumerable<AccessPointDTO>> GetAccessPointsByVehicleId(int vehicleId) =>
        GetLinkedAsync<AccessPointDTO>(AccessPointEndpoints.VehicleBase, "vehicleId", vehicleId, r => r.AccessPointId, AccessPointEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task<IEnumerable<AccessPointDTO>> GetAccessPointsByEmployeeId(int employeeId) =>
        GetLinkedAsync<AccessPointDTO>(AccessPointEndpoints.EmployeeBase, "employeeId", employeeId, r => r.AccessPointId, AccessPointEndpoints.GroupBase);

    /// <inheritdoc/>
    public Task DeleteAccessPointsByEmployeeId(int employeeId, int[] accessPointsIds) =>
        PostRowsAsync(AccessPointEndpoints.DeleteEmployeeBase, accessPointsIds.Select(p => new { employeeId, accessPointId = p }));

    /// <inheritdoc/>
    public Task DeleteAccessPointsByVehicleId(int vehicleId, int[] accessPointsIds) =>
        PostRowsAsync(AccessPointEndpoints.DeleteVehicleBase, accessPointsIds.Select(p => new { vehicleId, accessPointId = p }));

    /// <inheritdoc/>
    public Task CreateBindingsForEmployee(int employeeId, int[] accessPointsIds) =>
        PostRowsAsync(AccessPointEndpoints.EmployeeBase, accessPointsIds.Select(p => new { employeeId, accessPointId = p }));

    /// <inheritdoc/>
    public Task CreateBindingsForVehicle(int vehicleId, int[] accessPointsIds) =>
        PostRowsAsync(AccessPointEndpoints.VehicleBase, accessPointsIds.Select(p => new { vehicleId, accessPointId = p }));

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPointDTO>> AssignAccessPointToAccessRuleIds(int[] accessRuleIds, int[] accessPointIds)
    {
        // RulePointRows builds the cross product, so 2 rules and 3 points post 6 rows;
        // PostRowsAsync sends nothing when either array is empty.
        await PostRowsAsync(AccessPointEndpoints.AccessRuleBase, RulePointRows(accessRuleIds, accessPointIds));
        _logger.LogInformation("Точки доступа ({PointCount}) назначены правилам доступа ({RuleCount})", accessPointIds.Length, accessRuleIds.Length);
        // Reloads the points after the change, so AccessRuleIds shows what the rule bindings
        // endpoint returns now, not only the rows just posted.
        return await GetPointsWithRulesAsync(accessPointIds);
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPointDTO>> UnAssignAccessPointToAccessRuleIds(int[] accessRuleIds, int[] accessPointIds)
    {
        // The same rows as in assignment, posted to the delete endpoint instead.
        await PostRowsAsync(AccessPointEndpoints.DeleteAccessRuleBase, RulePointRows(accessRuleIds, accessPointIds));
        _logger.LogInformation("Точки доступа ({PointCount}) сняты с правил доступа ({RuleCount})", accessPointIds.Length, accessRuleIds.Length);
        return await GetPointsWithRulesAsync(accessPointIds);
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<AccessPointRuleBindingDto>> GetAccessPointsByAccessRuleId(int accessRuleId) =>
        await GetRowsAsync<AccessPointRuleBindingDto>(AccessPointEndpoints.AccessRuleBase, "accessRuleId", [accessRuleId]);

    /// <inheritdoc/>
    public Task<IEnumerable<AccessPointRuleBindingDto>> GetAccessPointAccessRuleRelationsDto() =>
        GetAsync<IEnumerable<AccessPointRuleBindingDto>>(AccessPointEndpoints.AccessRuleBase);

    /// <summary>
    /// Pairs every rule with every point: rules [1,2] and point [5] give (1,5) and (2,5).
    /// </summary>
    private static IEnumerable<AccessPointRuleBindingDto> RulePointRows(int[] accessRuleIds, int[] accessPointIds) =>
        accessRuleIds.SelectMany(r => accessPointIds.Select(p => new AccessPointRuleBindingDto { AccessRuleId = r, AccessPointId = p }));

    /// <summary>
    /// Точки доступа с заполненными идентификаторами правил, которым они назначены
    /// </summary>
    private async Task<IEnumerable<AccessPointDTO>> GetPointsWithRulesAsync(int[] accessPointIds)
    {
        // GetByIdsAsync drops duplicate ids and skips the request when none remain, which yields
        // an empty list.
        var points = await GetByIdsAsync<AccessPointDTO>(AccessPointEndpoints.GroupBase, accessPointIds);
        // With no points there is nothing to fill, so the binding rows are not requested.
        if (points.Count == 0)
        {
            return points;
        }

        // One request fetches the rows for all points, filtered by a comma-joined accessPointId
        // list.
        var rows = await GetRowsAsync<AccessPointRuleBindingDto>(AccessPointEndpoints.AccessRuleBase, "accessPointId", accessPointIds.Distinct());
        // A point with no matching rows gets an empty array.
        points.ForEach(p => p.AccessRuleIds = rows.Where(r => r.AccessPointId == p.Id).Select(r => r.AccessRuleId).ToArray());
        return points;
    }
}
