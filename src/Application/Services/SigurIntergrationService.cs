/*
 * Gathers the employee, position, department, pass-card, vehicle, access-rule, access-point and
 * admission-document services behind one facade object. Each service comes in through the
 * constructor and is exposed unchanged as a read-only property, so callers reach every module
 * through one dependency. Apart from these references, the class holds no state of its own.
 */
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syberia.Integration.Sigur.Application.Services;

internal class SigurIntergrationService : ISigurIntergrationService
{
    public IEmployeesService EmployeesModule { get; }
    public IPositionsService PositionsModule { get; }
    public IDepartmentService DepartmentModule { get; }
    public IPassCardService PassCardModule { get; }
    public IVehicleService VehicleModule { get; }
    public IAccessRulesService AccessRulesModule { get; }
    public IAccessPointsService AccessPointsModule { get; }

    public IAdmissionDocumentsService AdmissionDocumentsModule { get; }

    /// <summary>
    /// The parameter order differs from the assignment order, with vehicle before pass card. Each
    /// argument is stored once, into the property of its own type, so reordering the parameters
    /// needs no other change.
    /// </summary>
    public SigurIntergrationService(IEmployeesService employeesModule, IPositionsService positionsModule,
        IDepartmentService departmentModule, IVehicleService vehicleModule, IPassCardService passCardModule,
        IAccessRulesService accessRulesModule, IAccessPointsService accessPointsModule,
        IAdmissionDocumentsService admissionDocumentsModule)
    {
        EmployeesModule = employeesModule;
		PositionsModule = positionsModule;
        DepartmentModule = departmentModule;
        VehicleModule = vehicleModule;
        PassCardModule = passCardModule;
        AccessRulesModule = accessRulesModule;
        AccessPointsModule = accessPointsModule;
        AdmissionDocumentsModule = admissionDocumentsModule;
    }
}
