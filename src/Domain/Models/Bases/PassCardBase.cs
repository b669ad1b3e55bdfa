/*
 * Pass card fields without the Sigur id. The code starts as an empty string, and
 * PassCardServiceHelper reports dates left at DateTime.MinValue as unset.
 */
using Syberia.Integration.Sigur.Domain.Enums;

namespace Syberia.Integration.Sigur.Domain.Models.Bases;

public class PassCardBase
{
    /// <summary>
    /// Код карты
    /// </summary>
    public string FormattedCodeKey { get; set; } = string.Empty;

    public PassCardFormatType FormatType { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime ExpirationDate { get; set; }

    public bool IsGuest { get; set; }

    public CardHolder? CardHolder { get; set; }
}
