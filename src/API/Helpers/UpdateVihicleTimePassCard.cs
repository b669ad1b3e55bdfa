/*
 * Extends the base pass card operation with an optional vehicle id, written to JSON as
 * "vehicleId".
 */
using Syberia.Integration.Sigur.API.Mappers;
using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.Helpers
{
	public class UpdateVihicleTimePassCard : SigurOperationPassCardBase
	{
		[JsonPropertyName("vehicleId")]
		public int? VehicleId { get; set; } = null;
	}
}
