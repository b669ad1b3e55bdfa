/*
 * Kinds of contact channel: SMS, Viber, Telegram, email or other.
 */
namespace Syberia.Integration.Sigur.Domain.Enums;

public enum ContactDetailType
{
    SMS,
    VIBER,
    TELEGRAM,
    EMAIL,
    OTHER
}
