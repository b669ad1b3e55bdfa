/*
 * Lists contact channel kinds; the converter writes each value as its name, e.g. "EMAIL" rather
 * than 1.
 */
using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.DTO
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ContactTypeDto
    {
        SMS,
        EMAIL,
        TELEGRAM,
        VIBER
        , [JsonConverter(typeof(JsonStringEnumConverter))]
        OTHER
    }
}
