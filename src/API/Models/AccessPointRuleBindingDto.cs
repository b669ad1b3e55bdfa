namespace Syberia.Integration.Sigur.API.Models;

/// <summary>
/// Связь точки доступа с объектом доступа
/// </summary>
public class AccessPointRuleBindingDto
{
    public int AccessRuleId { get; set; }

    public int AccessPointId { get; set; }
}
