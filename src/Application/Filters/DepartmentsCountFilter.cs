/*
 * Builds a query string from whichever conditions are set, joined by '&'; with none set it returns
 * an empty string and adds no filter.
 */
using Syberia.Integration.Sigur.Application.Interfaces;

namespace Syberia.Integration.Sigur.Application.Filters;

/// <summary>
/// Фильтр для подсчёта подразделений; пустые условия не отбирают
/// </summary>
public class DepartmentsCountFilter : IDepartmentFilter
{
    public string? Name { get; set; }

    public bool IsRecursive { get; set; }

    public int? ParentId { get; set; }

    public int[]? Ids { get; set; }

    public string BuildQuery()
    {
        var query = new List<string>();
        if (!string.IsNullOrWhiteSpace(Name)) query.Add($"search={Uri.EscapeDataString(Name)}");
        // recursive is sent only together with parentId: ParentId 3 alone gives
        // "?parentId=3&recursive=false".
        if (ParentId.HasValue) query.Add($"parentId={ParentId}&recursive={IsRecursive.ToString().ToLowerInvariant()}");
        if (Ids is { Length: > 0 }) query.Add($"id={string.Join(',', Ids)}");
        return query.Count == 0 ? string.Empty : "?" + string.Join('&', query);
    }
}
