/*
 * Adds an integer identifier, serialized under the JSON key "Id", to the inherited access-rule
 * fields.
 */
using Syberia.Integration.Sigur.API.DTO.Base;
using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.DTO
{
    public class AccessRuleDTO : AccessRuleBaseDTO
    {
        [JsonPropertyName("Id")]
        public int Id { get; set; }
    }
}
