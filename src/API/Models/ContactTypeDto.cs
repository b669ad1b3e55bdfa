using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.Models;

/// <summary>
/// Тип контакт
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ContactTypeDto
{
    /// <summary>
    /// СМС
    /// </summary>
    SMS,

    /// <summary>
    /// Email
    /// </summary>
    EMAIL,

    /// <summary>
    /// Телеграм
    /// </summary>
    TELEGRAM,

    /// <summary>
    /// Viber
    /// </summary>
    VIBER,

    /// <summary>
    /// Другое
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    OTHER
}
