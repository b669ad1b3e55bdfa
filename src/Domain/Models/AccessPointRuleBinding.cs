namespace Syberia.Integration.Sigur.Domain.Models;

/// <summary>
/// Связь точки доступа с правилом доступа
/// </summary>
public class AccessPointRuleBinding
{
    public int AccessRuleId { get; set; }

    public int AccessPointId { get; set; }
}
