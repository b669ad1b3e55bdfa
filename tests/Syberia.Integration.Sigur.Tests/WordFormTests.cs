/*
 * Checks Russian plural forms. The shared rule picks one of three given forms for a count, and
 * each grammar service from the container returns a count with the matching form of its noun.
 * Forms are checked at counts 1, 3 and 5, which cover the three branches of the rule.
 */
using Syberia.Integration.Sigur.Application.Services;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Model;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class WordFormTests(SigurFixture sigur)
{
    [Fact]
    public void PluralRuleCoversEachBranch()
    {
        var rule = new RussianPluralizationService();
        // The three arguments are the forms for counts like one, few and many.
        string Form(int n) => rule.Pluralize(n, "один", "два", "пять");

        // 1 gives the first form, 3 the second, and 5 the third. 12 falls under the teens
        // exception and gives the third, while 21 ends in one and gives the first again.
        Assert.Equal(["один", "два", "пять", "пять", "один"], new[] { 1, 3, 5, 12, 21 }.Select(Form));
    }

    [Fact]
    public void EachGrammarServiceGivesThreeForms()
    {
        // This makes n default instances, so only the item count reaches the grammar service.
        static IEnumerable<T> N<T>(int n) where T : new() => Enumerable.Range(0, n).Select(_ => new T());
        // The form is kept only when the returned count equals n. A miscount shows up as "wrong
        // count" in the compared array.
        string[] Forms(Func<int, (int Count, string Form)> get) =>
            [.. new[] { 1, 3, 5 }.Select(n => get(n) is var (count, form) && count == n ? form : "wrong count")];

        Assert.Equal(["правило доступа", "правила доступа", "правил доступа"],
            Forms(n => sigur.Get<IAccessRuleGrammarService>().GetCountAndForm(N<AccessRule>(n))));
        Assert.Equal(["пропуск", "пропуска", "пропусков"],
            Forms(n => sigur.Get<IAccessCardGrammarService>().GetCountAndForm(N<PassCard>(n))));
        Assert.Equal(["точка доступа", "точки доступа", "точек доступа"],
            Forms(n => sigur.Get<IAccessPointGrammarService>().GetCountAndForm(N<AccessPoint>(n))));
        Assert.Equal(["сотрудник", "сотрудника", "сотрудников"],
            Forms(n => sigur.Get<IEmployeeGrammarService>().GetCountAndForm(N<Employee>(n))));
        Assert.Equal(["должность", "должности", "должностей"],
            Forms(n => sigur.Get<IPositionGrammarService>().GetCountAndForm(N<Position>(n))));
        Assert.Equal(["транспортное средство", "транспортных средства", "транспортных средств"],
            Forms(n => sigur.Get<IVehicleGrammarService>().GetCountAndForm(N<Vehicle>(n))));
        Assert.Equal(["документ", "документа", "документов"],
            Forms(n => sigur.Get<IAdmissionDocumentGrammarService>().GetCountAndForm(N<AdmissionDocument>(n))));
    }
}
