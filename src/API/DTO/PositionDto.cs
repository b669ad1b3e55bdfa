/*
 * Adds an integer identifier, serialized under the JSON key "Id", to the inherited position
 * fields.
 */
using Syberia.Integration.Sigur.API.Models.Bases;
using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.DTO
{
    public class PositionDto : PositionDTOBase
    {
        [JsonPropertyName("Id")]
        public int Id { get; set; }
    }
}
