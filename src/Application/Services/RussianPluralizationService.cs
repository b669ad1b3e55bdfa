/*
 * Chooses the Russian plural form from the last two digits of the count: 11–14 take other, and
 * otherwise the final digit decides, so 21 gives one and 112 gives other.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;

namespace Syberia.Integration.Sigur.Application.Services
{
    public class RussianPluralizationService : IPluralizationService
    {
        public string Pluralize(int count, string one, string twoFour, string other)
        {
            var tens = count % 100;
            if (tens is >= 11 and <= 14)
                return other;

            // C# remainders keep the sign, so negative counts never match 1–4 and return other.
            var ones = count % 10;
            return ones switch
            {
                1 => one,
                2 or 3 or 4 => twoFour,
                _ => other
            };
        }
    }
}
