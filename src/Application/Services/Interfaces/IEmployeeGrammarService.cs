/*
 * Contract that returns a count and a word form for a collection of employees, given as domain
 * models or as DTOs.
 */
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IEmployeeGrammarService
{
    (int count, string form) GetCountAndForm(IEnumerable<Employee> employees);
    (int count, string form) GetCountAndForm(IEnumerable<EmployeeDTO> employees);
}
