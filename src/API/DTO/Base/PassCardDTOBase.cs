/*
 * Pass card fields without an identifier: the card value and its formatting, the validity period,
 * the guest flag and the holder. PassCardDTO adds the Id.
 */
using Syberia.Integration.Sigur.API.Models;

namespace Syberia.Integration.Sigur.API.DTO.Base;

public class PassCardDTOBase
{
    public string? Name { get; set; }

    /// <summary>
    /// Код карты
    /// </summary>
    public string? Value { get; set; }

    public string? FormattedValue { get; set; }

    public string? FormatType { get; set; }

    public string? FormatString { get; set; }

    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public bool IsGuest { get; set; }

    public CardHolderDTO? CardHolder { get; set; }
}
