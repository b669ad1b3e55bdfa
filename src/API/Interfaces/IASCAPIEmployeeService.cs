/*
 * Declares the asynchronous employee operations against the access-control API: create, update,
 * delete, block and unblock, plus lookups by id, name or code key, and listing all or filtered
 * employees.
 */
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Application.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syberia.Integration.Sigur.API.Interfaces
{
    public interface IASCAPIEmployeeService
    {
        Task<EmployeeDTO> CreateEmployee(EmployeeDTO employee);

        Task<EmployeeDTO> GetEmployeeById(int Id);

        Task<EmployeeDTO> GetEmployeeByName(string name);

        Task<EmployeeDTO> GetEmployeeByCodeKey(string codeKey);

        Task<IEnumerable<EmployeeDTO>> GetAllEmployees();

        /// <summary>
        /// Block, unblock and delete take a whole employee record and report the outcome as a
        /// boolean.
        /// </summary>
        Task<bool> BlockEmployee(EmployeeDTO employee);

        Task<bool> UnBlockEmployee(EmployeeDTO employee);

        Task<EmployeeDTO> UpdateEmployee(EmployeeDTO employee);

        Task<bool> DeleteEmployee(EmployeeDTO employee);

        /// <summary>
        /// Filtering criteria come from an application-layer interface, not from an API model.
        /// </summary>
        Task<IEnumerable<EmployeeDTO>> GetFilteredEmployees(IEmployeeFilter filter);
    }
}
