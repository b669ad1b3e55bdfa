/*
 * Employee with its Sigur id, which EmployeeProfile pairs with EmployeeDTO.Id.
 */
using Syberia.Integration.Sigur.Domain.Model.Base;

namespace Syberia.Integration.Sigur.Domain.Models;

public class Employee : EmployeeBase
{
    public int SigurId { get; set; }
}
