namespace Syberia.Integration.Sigur.API.Services;

/// <summary>
/// Общие запросы: чтение и запись строк привязок, выборка сущностей по идентификаторам
/// </summary>
internal sealed partial class SigurApiService
{
    /// <summary>
    /// Строка привязки; заполнены только поля её пары сущностей
    /// </summary>
    private sealed record BindingRow(
        int EmployeeId, int VehicleId, int AccessPointId, int AccessRuleId, int CardId, int AdmissionDocumentId, string? Value);

    private async Task<T> GetAsync<T>(string endpoint) => (await SendRequestAsync<T>(HttpMethod.Get, endpoint))!;

    private async Task<T> PostAsync<T>(string endpoint, object body) => (await SendRequestAsync<T>(HttpMethod.Post, endpoint, body))!;

    private async Task<T> PutAsync<T>(string endpoint, object body) => (await SendRequestAsync<T>(HttpMethod.Put, endpoint, body))!;

    private async Task<bool> DeleteAsync(string endpoint)
    {
        await SendRequestAsync(HttpMethod.Delete, endpoint);
        return true;
    }

    private static string Paging(int offset, int limit) => $"?offset={offset}&limit={limit}";

    /// <summary>
    /// Отправляет строки привязок; пустой набор не отправляется
    /// </summary>
    private async Task PostRowsAsync(string endpoint, IEnumerable<object> rows)
    {
        var list = rows.ToList();
        if (list.Count > 0)
        {
            await SendRequestAsync(HttpMethod.Post, endpoint, list);
        }
    }

    private Task<List<T>> GetRowsAsync<T>(string endpoint, string field, IEnumerable<int> ids) =>
        GetAsync<List<T>>($"{endpoint}?{field}={string.Join(',', ids)}");

    private async Task<List<T>> GetByIdsAsync<T>(string endpoint, IEnumerable<int> ids)
    {
        var distinct = ids.Distinct().ToList();
        return distinct.Count == 0 ? [] : await GetAsync<List<T>>($"{endpoint}?id={string.Join(',', distinct)}");
    }

    /// <summary>
    /// Сущности, привязанные к объекту с идентификатором id: строки привязок, затем сами сущности
    /// </summary>
    private async Task<IEnumerable<T>> GetLinkedAsync<T>(string bindingEndpoint, string field, int id, Func<BindingRow, int> linkedId, string entityEndpoint) =>
        await GetByIdsAsync<T>(entityEndpoint, (await GetRowsAsync<BindingRow>(bindingEndpoint, field, [id])).Select(linkedId));
}
