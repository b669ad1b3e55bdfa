/*
 * Base pass card fields plus the card's identifier.
 */
using Syberia.Integration.Sigur.API.DTO.Base;

namespace Syberia.Integration.Sigur.API.Models;

public class PassCardDTO : PassCardDTOBase
{
    public int Id { get; set; }
}
