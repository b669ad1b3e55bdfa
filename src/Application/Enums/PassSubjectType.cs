namespace Syberia.Integration.Sigur.Application.Enums;

internal enum PassSubjectType
{
    /// <summary>
    /// Сотрудник организации
    /// </summary>
    EMP,

    /// <summary>
    /// Служебный автомобиль
    /// </summary>
    OFFICIAL_AUTO
}
