namespace Syberia.Integration.Sigur.Application.Enums;

public enum DeparmentFilterType
{
    /// <summary>
    /// Фильтрует по id родительского департамента
    /// </summary>
    ByParientId,

    /// <summary>
    /// Фильтрует по имени частично или полностью
    /// </summary>
    ByLikeName
}
