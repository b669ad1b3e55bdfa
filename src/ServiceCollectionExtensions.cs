/*
 * Registers the whole Sigur integration in a service collection. This covers options bound from
 * configuration, HTTP clients and a shared token manager. It also adds AutoMapper profiles,
 * singleton helpers and transient module services. The same collection is returned so calls can be
 * chained.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Syberia.Integration.Sigur.API.Auth;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.API.Services;
using Syberia.Integration.Sigur.Application;
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;

namespace Syberia.Integration.Sigur;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Регистрирует интеграцию с Sigur: настройки из секции <see cref="SigurOptions.SectionName"/>,
    /// HTTP-клиенты, токены, маппинг и сервисы модулей
    /// </summary>
    public static IServiceCollection AddSigurIntegration(this IServiceCollection services, IConfiguration configuration)
    {
        // Binds SigurOptions to its section; SigurApiService reads the bound value once, in its
        // constructor.
        services.Configure<SigurOptions>(configuration.GetSection(SigurOptions.SectionName));
        // TryAdd registers the configuration as IConfiguration only when none is registered yet,
        // so a host's own configuration is kept.
        services.TryAddSingleton(configuration);
        services.AddLogging();
        services.AddHttpClient();
        // One token manager serves the whole container, so every SigurApiService instance shares
        // the tokens it hands out.
        services.AddSingleton<ITokenManager, SigurTokenManager>();
        // This is a typed client registration: SigurApiService is created transiently with an
        // HttpClient from the factory.
        services.AddHttpClient<ISigurApiService, SigurApiService>();
        services.AddHttpClient<ISigurHttpClient, SigurHttpClient>();
        // Scans this assembly for Profile classes, which picks up the department, employee, access
        // rule and admission document profiles.
        services.AddAutoMapper(typeof(ServiceCollectionExtensions).Assembly);

        services.AddSingleton<ISensitiveDataMasker, SensitiveDataMasker>();
        services.AddSingleton<IPluralizationService, RussianPluralizationService>();
        services.AddSingleton<IEmployeeGrammarService, EmployeeGrammarService>();
        services.AddSingleton<IPositionGrammarService, PositionGrammarService>();
        services.AddSingleton<IVehicleGrammarService, VehicleGrammarService>();
        services.AddSingleton<IAccessCardGrammarService, AccessCardGrammarService>();
        services.AddSingleton<IAccessPointGrammarService, AccessPointGrammarService>();
        services.AddSingleton<IAccessRuleGrammarService, AccessRuleGrammarService>();
        services.AddSingleton<IAdmissionDocumentGrammarService, AdmissionDocumentGrammarService>();
        services.AddSingleton<IContactTypeMapper, ContactTypeMapper>();
        services.AddSingleton<IContactInfoMapper, ContactInfoMapper>();
        // ContactService is a singleton and depends only on the singleton IContactInfoMapper, so
        // it holds no shorter-lived service.
        services.AddSingleton<IContactService, ContactService>();

        // Module services are transient, so each resolution gets a new instance.
        services.AddTransient<IDepartmentService, DepartmentService>();
        services.AddTransient<IEmployeesService, EmployeesService>();
        services.AddTransient<IPositionsService, PositionsService>();
        services.AddTransient<IPassCardService, PassCardService>();
        services.AddTransient<IVehicleService, VehicleService>();
        services.AddTransient<IAccessRulesService, AccessRulesService>();
        services.AddTransient<IAccessPointsService, AccessPointsService>();
        services.AddTransient<IAdmissionDocumentsService, AdmissionDocumentsService>();
        services.AddTransient<ISigurIntergrationService, SigurIntergrationService>();
        return services;
    }
}
