/*
 * Position with its Sigur id, which EmployeeProfile pairs with PositionDto.Id.
 */
using Syberia.Integration.Sigur.Domain.Model.Base;

namespace Syberia.Integration.Sigur.Domain.Model;

public class Position : PositionBase
{
    public int SigurId { get; set; }
}
