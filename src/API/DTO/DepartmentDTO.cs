/*
 * Adds a nullable Id, serialized under the JSON name "Id", to the base department fields.
 */
using Syberia.Integration.Sigur.API.DTO.Base;
using System;
using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.DTO
{
    public class DepartmentDTO : DepartmentDTOBase
    {
        [JsonPropertyName("Id")]
        public Nullable<int> Id { get; set; }
    }
}
