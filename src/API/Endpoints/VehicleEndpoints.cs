// ReSharper disable InconsistentNaming
namespace Syberia.Integration.Sigur.API.Endpoints;

/// <summary>
/// Route constants for official vehicles: listing, plus action paths for create, update and delete.
/// </summary>
internal class VehicleEndpoints
{
	internal const string GroupBase = "/api/v1/vehicles/official";
	internal const string Delete = "/api/v1/vehicles/official/delete";
	internal const string Update = "/api/v1/vehicles/official/update";
	internal const string Create = "/api/v1/vehicles/official/create";
	/// <summary>
	/// Removes a vehicle-to-card binding, under the same bindings area as the pass-card routes.
	/// </summary>
	internal const string DeleteBinding = "/api/v1/bindings/vehicles-cards/delete";
}
