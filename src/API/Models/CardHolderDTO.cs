namespace Syberia.Integration.Sigur.API.Models;

/// <summary>
/// Владелец карты: сотрудник или служебный автомобиль
/// </summary>
public class CardHolderDTO
{
    public int HolderId { get; set; }

    /// <summary>
    /// Тип владельца, см. CardHolderTypes
    /// </summary>
    public string? Type { get; set; }

    public EmployeeDTO? Employee { get; set; }

    public VehicleDTO? Vehicle { get; set; }
}
