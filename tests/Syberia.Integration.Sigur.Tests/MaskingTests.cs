/*
 * Checks the sensitive-data masker in both modes. With plaintext switched on in a fresh container,
 * names and plates come back unchanged; with the shared default container, they come back as 64
 * lowercase hex characters.
 */
using Microsoft.Extensions.DependencyInjection;
using Syberia.Integration.Sigur.Application.Services.Interfaces;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class MaskingTests(SigurFixture sigur)
{
    [Fact]
    public void PlaintextIsShownOnlyWhenSwitchedOn()
    {
        // A separate container is built so that turning on plaintext does not affect the shared
        // masker used by the other test.
        using var provider = sigur.BuildContainer(configure: s => s.Configure<SigurOptions>(o => o.ShowSensitiveDataInPlaintext = true));
        var open = provider.GetRequiredService<ISensitiveDataMasker>();

        Assert.Equal(("Иванов Иван", "А 123 ВС"), (open.MaskFullName("Иванов Иван"), open.MaskLicensePlate("А 123 ВС")));
    }

    [Fact]
    public void HiddenDataIsHashedAndPlatesAreNormalized()
    {
        var masker = sigur.Get<ISensitiveDataMasker>();
        var plate = masker.MaskLicensePlate("А123ВС77");

        Assert.Matches("^[0-9a-f]{64}$", plate);
        // Spaces, hyphens and letter case are all ignored before hashing, so this variant must
        // give the same hash as the compact plate.
        Assert.Equal(plate, masker.MaskLicensePlate(" а 123-вс 77"));
        Assert.NotEqual(plate, masker.MaskLicensePlate("А124ВС77"));
        Assert.Matches("^[0-9a-f]{64}$", masker.MaskFullName("Иванов Иван"));
        // Input that is blank after normalization gives a fixed placeholder instead of a hash.
        Assert.Equal(("пусто", "пусто"), (masker.MaskFullName(" "), masker.MaskLicensePlate("--")));
    }
}
