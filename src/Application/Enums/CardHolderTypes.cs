namespace Syberia.Integration.Sigur.Application.Enums;

/// <summary>
/// Типизации владельцев Pass-артефактов
/// </summary>
public static class CardHolderTypes
{
    /// <summary>
    /// Тип владельца - сотрудник
    /// </summary>
    public const string EMP = "EMP";

    /// <summary>
    /// Тип владельца - служебный автомобиль
    /// </summary>
    public const string AUTO_OFFICIAL = "AUTO_OFFICIAL";
}
