/*
 * Pass card with its Sigur id, which PassCardServiceHelper writes to its log.
 */
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Domain.Models;

public class PassCard : PassCardBase
{
    public int SigurId { get; set; }
}
