/*
 * Request payload for updating a pass card's time, which adds a vehicle id to the shared pass-card
 * operation fields.
 */
using System.Text.Json.Serialization;
using Syberia.Integration.Sigur.API.Mappers;

namespace Syberia.Integration.Sigur.API.Helpers;

/// <summary>
/// Обновление времени карты доступа
/// </summary>
public class UpdateVehicleTimePassCard : SigurOperationPassCardBase
{
    [JsonPropertyName("vehicleId")]
    public int? VehicleId { get; set; }
}
