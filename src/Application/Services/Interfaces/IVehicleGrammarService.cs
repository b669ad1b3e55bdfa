/*
 * Contract that returns a count and a word form for a collection of vehicles.
 */
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IVehicleGrammarService
{
    (int count, string word) GetCountAndForm(IEnumerable<Vehicle> vehicles);
}
