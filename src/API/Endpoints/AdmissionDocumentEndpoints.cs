// ReSharper disable InconsistentNaming
namespace Syberia.Integration.Sigur.API.Endpoints;

/// <summary>
/// Relative paths of the admission document API, used by the admission document requests of the API
/// service.
/// </summary>
internal abstract class AdmissionDocumentEndpoints
{
    /// <summary>
    /// Collection of document patterns; single items are addressed as GroupBase/{id}.
    /// </summary>
    internal const string GroupBase = "/api/v1/admissiondocuments";
    /// <summary>
    /// Binding rows between holders and documents; the matching delete paths remove the rows posted
    /// to them.
    /// </summary>
    internal const string Employee = "/api/v1/bindings/employees-admissiondocuments";
    internal const string Vehicle = "/api/v1/bindings/vehicles-admissiondocuments";
    internal const string DeleteEmployee = "/api/v1/bindings/employees-admissiondocuments/delete";
    internal const string DeleteVehicle = "/api/v1/bindings/vehicles-admissiondocuments/delete";
}
