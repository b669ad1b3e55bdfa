// Пример: контейнер из настроек, два подразделения (одно внутри другого) и список всех подразделений.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Syberia.Integration.Sigur;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models.Bases;

// Settings are read from appsettings.json next to the running executable, not from the current
// working directory.
var configuration = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
    .Build();

// AddSigurIntegration registers the services from that configuration; the using declaration
// disposes the provider at the end of the program.
using var provider = new ServiceCollection()
    .AddSigurIntegration(configuration)
    .BuildServiceProvider();

var departments = provider.GetRequiredService<IDepartmentService>();

var head = await departments.AddDepartment(new DepartmentBase { Name = "Головной офис" });
// The head office is added first because its returned SigurId becomes this department's ParentId.
await departments.AddDepartment(new DepartmentBase { Name = "Бухгалтерия", ParentId = head.SigurId });

foreach (var department in await departments.GetAllDepartments())
{
    // Prints a dash when ParentId is null.
    Console.WriteLine($"{department.SigurId}\t{department.Name}\tparent: {department.ParentId?.ToString() ?? "-"}");
}
