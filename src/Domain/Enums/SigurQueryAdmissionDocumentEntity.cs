namespace Syberia.Integration.Sigur.Domain.Enums;

/// <summary>
/// Сущность в системе СКУД Sigur.
/// </summary>
public enum SigurQueryAdmissionDocumentEntity
{
    /// <summary>
    /// Сущность - "Сотрудники".
    /// </summary>
    EMPLOYEES,

    /// <summary>
    /// Сущность - "Транспортные средства".
    /// </summary>
    VEHICLES,

    /// <summary>
    /// Сущность - "Посетители".
    /// </summary>
    VISITORS,
}
