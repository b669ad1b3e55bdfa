/*
 * Calls the employee endpoints of the access-control HTTP API through an injected ISigurHttpClient
 * and logs progress through an ILogger. Creation posts selected employee fields to
 * "/api/v1/employees" and returns the deserialized response. Listing sends a GET to the same path
 * and logs the count. It returns null after logging when the response is null or any exception is
 * thrown.
 */
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Application.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Syberia.Integration.Sigur.API.Services
{
    internal class ASCAPIEmployeeService : IASCAPIEmployeeService
    {
        private readonly ISigurHttpClient _sigurHttpClient;
        private readonly ILogger _logger;
        public ASCAPIEmployeeService(ISigurHttpClient sigurHttpClient,
            ILogger logger)
        {
            _sigurHttpClient = sigurHttpClient;
            _logger = logger;
        }

        public async Task<EmployeeDTO> CreateEmployee(EmployeeDTO employee)
        {
            // Only these eight properties go into the request body. The anonymous type takes its
            // JSON keys from the member names, so Photo keeps that key.
            var prms = new
            {
                employee.Name,
                employee.DepartmentId,
                employee.DepartmentName,
                employee.PositionId,
                employee.PositionName,
                employee.Description,
                employee.TabId,
                Photo = employee?.Photo,
            };

            // No exception handling here, so request or deserialization failures reach the caller,
            // unlike in GetAllEmployees.
            return await _sigurHttpClient.SendRequestAsync<EmployeeDTO>(HttpMethod.Post, "/api/v1/employees", prms);
        }

        public async Task<IEnumerable<EmployeeDTO>> GetAllEmployees()
        {
            _logger.LogInformation("Getting all employess");

            // Both catch blocks return null, just as a null response does, so callers see one
            // value for an empty reply and for a failure.
            try
            {
                _logger.LogInformation("Starting request to retrieve all employees from the ASC API.");

                var employees = await _sigurHttpClient.SendRequestAsync<IEnumerable<EmployeeDTO>>(HttpMethod.Get, "/api/v1/employees");

                if (employees == null)
                {
                    _logger.LogWarning("Received null response when retrieving employees from ASC API.");
                    return null;
                }

                // Count() walks the whole sequence before it is returned to the caller.
                _logger.LogInformation("Successfully retrieved {Count} employees from ASC API", employees.Count());

                return employees;
            }
            catch (HttpRequestException httpEx)
            {
                // Only the exception message is logged here, while the general catch below also
                // passes the exception object.
                _logger.LogError("Error occurred while retrieving employees: {Message} from ASC API", httpEx.Message);

                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An unexpected error occurred during employee retrieval from ASC API.");

                return null;
            }
        }
    }
}
