/*
 * Vehicle with its Sigur id on top of the shared VehicleBase fields.
 */
using Syberia.Integration.Sigur.Domain.Model.Base;

namespace Syberia.Integration.Sigur.Domain.Models;

public class Vehicle : VehicleBase
{
    public int SigurId { get; set; }
}
