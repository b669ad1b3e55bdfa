/*
 * Holds a vehicle's lpNumber with an optional department id and name.
 */
namespace Syberia.Integration.Sigur.Domain.Model.Base 
{
    public class VehicleBase
    {
        public string? lpNumber { get; set; }
        public int? DepartmentId { get; set; }
        public string? DepartmentName { get; set; }
    }
}
