/*
 * Counts the given vehicles and passes that count, with three forms of the Russian phrase for
 * vehicle, to the injected pluralization service. It returns the count together with the string
 * the service gives back, for use in VehicleService log messages.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services;

public class VehicleGrammarService(IPluralizationService pluralization) : IVehicleGrammarService
{
    private readonly IPluralizationService _pluralization = pluralization;

    public (int count, string word) GetCountAndForm(IEnumerable<Vehicle> vehicles)
    {
        // Count() enumerates the sequence here, separately from any enumeration done by the
        // caller.
        var count = vehicles.Count();
        var formOfWord = _pluralization.Pluralize(count, "транспортное средство",
            "транспортных средства", "транспортных средств");
        return (count, formOfWord);
    }
}
