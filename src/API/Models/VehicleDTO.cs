/*
 * Base vehicle fields plus the Id used in vehicle requests.
 */
using Syberia.Integration.Sigur.API.Models.Bases;

namespace Syberia.Integration.Sigur.API.Models;

public class VehicleDTO : VehicleDTOBase
{
    public int Id { get; set; }
}
