using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;
using System.Collections.Generic;
using System.Linq;
namespace Syberia.Integration.Sigur.Application.Services
{
    public class EmployeeGrammarService : IEmployeeGrammarService
    {
        IPluralizationService _pluralization;

        public EmployeeGrammarService(IPluralizationService pluralization)
        {
            _pluralization = pluralization;
        }

        /// <summary>
        /// Вычисляет количество сотрудников в кортеже и склоненной форме слова.
        /// </summary>
        /// <param name="employees">Список сотрудников.</param>
        /// <returns>Кортеж, позиция 0 - количество сотрудников,
        /// позиция 1 - форма слова "сотрудник" для этого количества.</returns>
        public (int count, string form) GetCountAndForm(IEnumerable<Employee> employees)
        {
            // Count() enumerates a lazy sequence in full and throws on a null list.
            return GetCountAndForm(employees.Count());
        }

        /// <summary>
        /// Вычисляет количество сотрудников в кортеже и склоненной форме слова.
        /// </summary>
        /// <param name="employees">Список сотрудников.</param>
        /// <returns>Кортеж, позиция 0 - количество сотрудников,
        /// позиция 1 - форма слова "сотрудник" для этого количества.</returns>
        public (int count, string form) GetCountAndForm(IEnumerable<EmployeeDTO> employees)
        {
            return GetCountAndForm(employees.Count());
        }

        /// <summary>
        /// Both public overloads reduce to a count here, so the word choice lives in one place; the
        /// returned count is the input unchanged.
        /// </summary>
        private (int count, string form) GetCountAndForm(int count)
        {
            // The forms are passed in the order for one, for a few and for many: сотрудник,
            // сотрудника, сотрудников.
            string form = _pluralization.Pluralize(count, "сотрудник", "сотрудника", "сотрудников");
            return (count, form);
        }
    }
}
