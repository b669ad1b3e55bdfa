/*
 * Contract that picks one of three supplied word forms according to a count.
 */
namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IPluralizationService
{
    string Pluralize(int count, string one, string twoFour, string other);
}
