/*
 * Enumerates contact channel kinds, each with a fixed numeric value.
 */
namespace Syberia.Integration.Sigur.Domain.Enums;

public enum ContactType
{
    /// <summary>
    /// Zero, so an unset field reads as Unknown.
    /// </summary>
    Unknown = 0,
    TELEGRAM = 5,
    SMS = 1,
    VIBER = 2,
    EMAIL = 3,
    OTHER = 4

}
