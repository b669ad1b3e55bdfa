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

    public SigurIntergrationService(ISigurApiService api,
        ILogger<SigurIntergrationService>? integrationLogger = null)
    {
        var logger = integrationLogger ?? NullLogger<SigurIntergrationService>.Instance;
        EmployeesModule = new EmployeesService(api, logger);
		PositionsModule = new PositionsService(api, logger);
        DepartmentModule = new DepartamentService(api, logger);
        VehicleModule = new VehicleService(api, logger);
        PassCardModule = new PassCardService(api, logger);
        AccessRulesModule = new AccessRulesService(api, logger);
        AccessPointsModule = new AccessPointsService(api, logger);
    }
}
