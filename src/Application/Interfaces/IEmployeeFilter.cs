namespace Syberia.Integration.Sigur.Application.Interfaces;

public interface IEmployeeFilter
{
    /// <summary>
    /// Создание строки запроса
    /// </summary>
    string BuildQuery();
}
