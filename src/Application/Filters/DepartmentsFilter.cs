using Syberia.Integration.Sigur.Application.Enums;
using Syberia.Integration.Sigur.Application.Interfaces;

namespace Syberia.Integration.Sigur.Application.Filters;

/// <summary>
/// Фильтр подразделений: по родителю или по части имени
/// </summary>
public class DepartmentsFilter : IDepartmentFilter
{
    public DeparmentFilterType FilterType { get; set; }

    /// <summary>
    /// Часть имени для <see cref="DeparmentFilterType.ByLikeName"/>
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Родитель для <see cref="DeparmentFilterType.ByParientId"/>
    /// </summary>
    public int? ParentId { get; set; }

    /// <summary>
    /// Включать вложенные подразделения всех уровней
    /// </summary>
    public bool IsRecursive { get; set; }

    public string BuildQuery() => FilterType switch
    {
        DeparmentFilterType.ByParientId => $"?parentId={ParentId}&recursive={IsRecursive.ToString().ToLowerInvariant()}",
        _ => $"?search={Uri.EscapeDataString(Name ?? string.Empty)}"
    };
}
