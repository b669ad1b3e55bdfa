/*
 * Vehicle fields without an identifier; VehicleDTO adds the Id.
 */
using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.Models.Bases;

public class VehicleDTOBase
{
    /// <summary>
    /// Госномер
    /// </summary>
    [JsonPropertyName("lpNumber")]
    public string? LpNumber { get; set; }

    /// <summary>
    /// Serialized as departmentId, whatever the property's own spelling.
    /// </summary>
    [JsonPropertyName("departmentId")]
    public int? DepartamentId { get; set; }

    public string? DepartmentName { get; set; }

    public string? Description { get; set; }
}
