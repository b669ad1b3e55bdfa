/*
 * Carries a JSON response pairing a grouping field value with its employee count.
 */
using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.Models;

public class GettingEmpCountResponse
{
    [JsonPropertyName("groupByField")] public string GroupByField { get; set; }

    [JsonPropertyName("employeeCount")] public int EmployeeCount { get; set; }
}
