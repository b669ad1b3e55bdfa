namespace Syberia.Integration.Sigur.Application.Enums;

public enum EmployeeFilterType
{
    /// <summary>
    /// Фильтрует по имени полному
    /// </summary>
    ByFullName,

    /// <summary>
    /// Фильтрует по части имени
    /// </summary>
    ByLikeName,

    /// <summary>
    /// Фильтрует по заблокированным пользователям
    /// </summary>
    BlockedOnly,

    /// <summary>
    /// Фильтрует по массиву индексов департаментов
    /// </summary>
    ByDepartments,

    /// <summary>
    /// Фильтрует по массиву индксов позиций
    /// </summary>
    ByPositions,

    /// <summary>
    /// Фильтр по табельному номеру
    /// </summary>
    ByTableNumber
}
