/*
 * Gathers the service contracts for employees, positions, departments, pass cards, vehicles,
 * access points, access rules and admission documents, each behind one get-only property, so that
 * callers reach every module through a single object.
 */
namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface ISigurIntergrationService
{
    IEmployeesService EmployeesModule { get; }

    IPositionsService PositionsModule { get; }

    IDepartmentService DepartmentModule { get; }

    IPassCardService PassCardModule { get; }

    IVehicleService VehicleModule { get; }

    IAccessPointsService AccessPointsModule { get; }

    IAccessRulesService AccessRulesModule { get; }

    IAdmissionDocumentsService AdmissionDocumentsModule { get; }
}
