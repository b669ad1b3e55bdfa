/*
 * Access rule with its Sigur id, which AccessRuleProfile pairs with the DTO Id.
 */
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Domain.Models;

public class AccessRule : AccessRuleBase
{
    public int SigurId { get; set; }
}
