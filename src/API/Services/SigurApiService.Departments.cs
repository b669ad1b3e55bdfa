/*
 * Department requests of the API service: counting and filtered listing through filter objects
 * that build their own query strings, reads and writes of single departments by id, search by
 * name, and bulk creation, update or deletion. Each method writes an information log from
 * ApiDepartmentMessageContext before its request, and several write a second log afterwards with
 * the count or id. The bulk operations share SendDepartmentsAsync, which posts the whole list to
 * the endpoint for that operation and returns the list from the response.
 */
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.API.Endpoints;
using Syberia.Integration.Sigur.API.MessageContext;
using Syberia.Integration.Sigur.Application.Filters;

namespace Syberia.Integration.Sigur.API.Services;

internal sealed partial class SigurApiService
{
    /// <inheritdoc/>
    public Task<int> GetDepartmentsCount() => GetDepartmentCountByFilters(new DepartmentsCountFilter());

    /// <inheritdoc/>
    public Task<int> GetDepartmentCountByFilters(string? name, bool isRecursive, int? parentId, int[]? ids) =>
        GetDepartmentCountByFilters(new DepartmentsCountFilter { Name = name, IsRecursive = isRecursive, ParentId = parentId, Ids = ids });

    /// <inheritdoc/>
    public Task<int> GetDepartmentCountByFilters(DepartmentsCountFilter filter)
    {
        // The same query string is logged and then appended as is to the count path.
        var query = filter.BuildQuery();
        _logger.LogInformation(ApiDepartmentMessageContext.CountingDepartments, query);
        // The response body is read as a bare integer.
        return GetAsync<int>(DepartmentEndpoints.CountCollection + query);
    }

    /// <inheritdoc/>
    public Task<IEnumerable<DepartmentDTO>> GetFilteredDepartmentsByFilters(DepartmentsFilter filter)
    {
        var query = filter.BuildQuery();
        _logger.LogInformation(ApiDepartmentMessageContext.FetchingFilteredDepartments, query);
        return GetAsync<IEnumerable<DepartmentDTO>>(DepartmentEndpoints.GroupBase + query);
    }

    /// <inheritdoc/>
    public async Task<IReadOnlyCollection<DepartmentDTO>> GetAllDepartmentsPaging(int offset, int limit)
    {
        _logger.LogInformation(ApiDepartmentMessageContext.FetchingAllDepartmentsPaging);
        // Paging appends the offset and limit, so offset 20 and limit 10 give a path ending
        // ?offset=20&limit=10.
        var departments = await GetAsync<IReadOnlyCollection<DepartmentDTO>>(DepartmentEndpoints.GroupBase + Paging(offset, limit));
        // Logs the number of departments actually returned.
        _logger.LogInformation(ApiDepartmentMessageContext.SuccessGettingAllDepartments, departments.Count);
        return departments;
    }

    /// <inheritdoc/>
    public async Task<DepartmentDTO> GetDepartmentById(int id)
    {
        _logger.LogInformation(ApiDepartmentMessageContext.GettingDepById, id);
        // The id goes into the item path; the success log is written only after the read returns.
        var department = await GetAsync<DepartmentDTO>($"{DepartmentEndpoints.GroupBase}/{id}");
        _logger.LogInformation(ApiDepartmentMessageContext.SuccessGettingDepartmentById, id);
        return department;
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<DepartmentDTO>> GetAllDepartments()
    {
        _logger.LogInformation(ApiDepartmentMessageContext.FetchingAllDepartments);
        // The result is read into a List, whose Count goes into the success log.
        var departments = await GetAsync<List<DepartmentDTO>>(DepartmentEndpoints.GroupBase);
        _logger.LogInformation(ApiDepartmentMessageContext.SuccessGettingAllDepartments, departments.Count);
        return departments;
    }

    /// <inheritdoc/>
    public Task<IEnumerable<DepartmentDTO>> GetDepartmentsOrNullByName(string predicate)
    {
        _logger.LogInformation(ApiDepartmentMessageContext.FetchingDepartmentsByName, predicate);
        // The predicate is URL-escaped and sent as the search parameter.
        return GetAsync<IEnumerable<DepartmentDTO>>($"{DepartmentEndpoints.GroupBase}?search={Uri.EscapeDataString(predicate)}");
    }

    /// <inheritdoc/>
    public Task<DepartmentDTO> AddDepartment(DepartmentDTOBase department)
    {
        _logger.LogInformation(ApiDepartmentMessageContext.AddingDepartment, department.Name);
        // The body is the base type with no Id; the DepartmentDTO from the response is returned,
        // and its id is what a child department needs as ParentId.
        return PostAsync<DepartmentDTO>(DepartmentEndpoints.GroupBase, department);
    }

    /// <inheritdoc/>
    public Task<bool> DeleteDepartamentById(int id)
    {
        _logger.LogInformation(ApiDepartmentMessageContext.DeletingDepartment, id);
        // Returns true whenever the request completes without throwing.
        return DeleteAsync($"{DepartmentEndpoints.GroupBase}/{id}");
    }

    /// <inheritdoc/>
    public Task<DepartmentDTO> UpdateDepartment(DepartmentDTO department)
    {
        _logger.LogInformation(ApiDepartmentMessageContext.UpdatingDepartment, department.Id);
        // department.Id supplies the item path, and the whole object is sent as the body.
        return PutAsync<DepartmentDTO>($"{DepartmentEndpoints.GroupBase}/{department.Id}", department);
    }

    /// <inheritdoc/>
    public Task<IEnumerable<DepartmentDTO>> CreateDepartments(IEnumerable<DepartmentDTO> departamentList) =>
        SendDepartmentsAsync(DepartmentEndpoints.CreateCollection, ApiDepartmentMessageContext.CreatingDepartments, departamentList);

    /// <inheritdoc/>
    public Task<IEnumerable<DepartmentDTO>> UpdateDepartaments(IEnumerable<DepartmentDTO> departamentList) =>
        SendDepartmentsAsync(DepartmentEndpoints.UpdateCollection, ApiDepartmentMessageContext.UpdatingDepartments, departamentList);

    /// <inheritdoc/>
    public Task<IEnumerable<DepartmentDTO>> DeleteDepartments(IEnumerable<DepartmentDTO> departamentList) =>
        SendDepartmentsAsync(DepartmentEndpoints.DeleteCollection, ApiDepartmentMessageContext.DeletingDepartments, departamentList);

    /// <summary>
    /// Shared by the three bulk operations, which differ only in endpoint and log message.
    /// </summary>
    private Task<IEnumerable<DepartmentDTO>> SendDepartmentsAsync(string endpoint, string message, IEnumerable<DepartmentDTO> departments)
    {
        // The sequence is enumerated once, so the logged count and the posted body cover the same
        // items.
        var list = departments.ToList();
        _logger.LogInformation(message, list.Count);
        return PostAsync<IEnumerable<DepartmentDTO>>(endpoint, list);
    }
}
