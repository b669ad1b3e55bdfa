using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.Mappers;

/// <summary>
/// Тело операции над картой владельца: карта и срок действия
/// </summary>
public class SigurOperationPassCardBase
{
    [JsonPropertyName("cardId")]
    public int CardId { get; set; }

    [JsonPropertyName("startDate")]
    public DateTime? StartDate { get; set; }

    [JsonPropertyName("endDate")]
    public DateTime? EndDate { get; set; }
}
