namespace Syberia.Integration.Sigur.Application.Interfaces;

/// <summary>
/// Интерфейс DepartmentFilter
/// </summary>
public interface IDepartmentFilter
{
    /// <summary>
    /// Создание строки запроса
    /// </summary>
    string BuildQuery();
}
