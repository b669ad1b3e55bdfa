namespace Syberia.Integration.Sigur.Domain.Models;

/// <summary>
/// Владелец карты: сотрудник или транспортное средство
/// </summary>
public class CardHolder
{
    public int SigurId { get; set; }

    public Employee? Employee { get; set; }

    public Vehicle? Vehicle { get; set; }
}
