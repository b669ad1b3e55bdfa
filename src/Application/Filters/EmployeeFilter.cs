using Syberia.Integration.Sigur.Application.Enums;
using Syberia.Integration.Sigur.Application.Interfaces;

namespace Syberia.Integration.Sigur.Application.Filters;

/// <summary>
/// Фильтр сотрудников по одному из <see cref="EmployeeFilterType"/>
/// </summary>
public class EmployeeFilter : IEmployeeFilter
{
    public EmployeeFilterType FilterType { get; set; }

    /// <summary>
    /// Имя, часть имени или табельный номер
    /// </summary>
    public string? Value { get; set; }

    /// <summary>
    /// Идентификаторы подразделений или должностей
    /// </summary>
    public int[] Ids { get; set; } = [];

    public string BuildQuery() => FilterType switch
    {
        EmployeeFilterType.ByFullName => $"?name={Uri.EscapeDataString(Value ?? string.Empty)}",
        EmployeeFilterType.ByLikeName => $"?search={Uri.EscapeDataString(Value ?? string.Empty)}",
        EmployeeFilterType.BlockedOnly => "?isBlocked=true",
        EmployeeFilterType.ByDepartments => $"?departmentId={string.Join(',', Ids)}",
        EmployeeFilterType.ByPositions => $"?positionId={string.Join(',', Ids)}",
        _ => $"?tabId={Uri.EscapeDataString(Value ?? string.Empty)}"
    };
}
