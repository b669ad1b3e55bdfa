namespace Syberia.Integration.Sigur.API.Models;

/// <summary>
/// Точка доступа или папка точек доступа
/// </summary>
public class AccessPointDTO
{
    public int Id { get; set; }

    public string? Name { get; set; }

    public int? ParentId { get; set; }

    public bool IsFolder { get; set; }

    /// <summary>
    /// Объекты доступа, которым назначена точка
    /// </summary>
    public int[] AccessRuleIds { get; set; } = [];
}
