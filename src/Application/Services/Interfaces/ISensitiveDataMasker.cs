/*
 * Contract that turns a full name or a license plate into a masked string.
 */
namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface ISensitiveDataMasker
{
    string MaskFullName(string fullName);
    string MaskLicensePlate(string licensePlate);
}
