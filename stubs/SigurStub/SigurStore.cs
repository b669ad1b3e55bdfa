// Stand-in for Sigur's REST server, for tests and the example: in-memory entities, bindings and tokens.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SigurStub;

/// <summary>
/// Error the stand-in answers with: HTTP status and SigurErrorCode name
/// </summary>
public sealed class SigurStubException(int status, string code, string message) : Exception(message)
{
    public int Status { get; } = status;

    public string Code { get; } = code;
}

/// <summary>
/// Everything the stand-in knows: entities per collection as JSON objects, binding rows per pair, issued tokens
/// </summary>
public sealed class SigurStore
{
    internal static readonly string[] Collections =
        ["departments", "employees", "positions", "vehicles/official", "cards", "accessrules", "accesspoints", "admissiondocuments"];

    internal static readonly string[] BindingPaths =
    [
        "employees-accesspoints", "vehicles-accesspoints", "accessrules-accesspoints", "employees-accessrules",
        "vehicles-accessrules", "employees-cards", "vehicles-cards", "employees-admissiondocuments", "vehicles-admissiondocuments"
    ];

    // Side of a binding path -> collection it names and the id field of its rows
    private static readonly Dictionary<string, (string Collection, string Field)> Sides = new()
    {
        ["employees"] = ("employees", "employeeId"),
        ["vehicles"] = ("vehicles/official", "vehicleId"),
        ["accesspoints"] = ("accesspoints", "accessPointId"),
        ["accessrules"] = ("accessrules", "accessRuleId"),
        ["cards"] = ("cards", "cardId"),
        ["admissiondocuments"] = ("admissiondocuments", "admissionDocumentId"),
    };

    private static readonly JsonNodeOptions CaseInsensitive = new() { PropertyNameCaseInsensitive = true };

    private readonly Dictionary<string, SortedDictionary<int, JsonObject>> _entities = Collections.ToDictionary(c => c, _ => new SortedDictionary<int, JsonObject>());
    private readonly Dictionary<string, int> _lastIds = Collections.ToDictionary(c => c, _ => 0);
    private readonly Dictionary<string, List<JsonObject>> _bindings = BindingPaths.ToDictionary(p => p, _ => new List<JsonObject>());
    private readonly HashSet<string> _tokens = [];
    private readonly HashSet<string> _refreshTokens = [];
    private readonly string? _login;
    private readonly string? _password;

    internal SemaphoreSlim Gate { get; } = new(1, 1);

    /// <param name="settings">Login, Password and AccessPoints (folders with Name and Points)</param>
    internal SigurStore(IConfiguration settings)
    {
        _login = settings["Login"];
        _password = settings["Password"];
        foreach (var folder in settings.GetSection("AccessPoints").GetChildren())
        {
            var folderId = Create("accesspoints", new JsonObject { ["name"] = folder["Name"], ["isFolder"] = true })["id"]!.GetValue<int>();
            foreach (var point in folder.GetSection("Points").GetChildren())
                Create("accesspoints", new JsonObject { ["name"] = point.Value, ["parentId"] = folderId, ["isFolder"] = false });
        }
    }

    /// <summary>
    /// Makes every refresh token issued so far unusable
    /// </summary>
    public void RevokeRefreshTokens()
    {
        Gate.Wait();
        _refreshTokens.Clear();
        Gate.Release();
    }

    internal JsonObject Login(JsonObject body) =>
        _login != null && Text(body["login"]) == _login && Text(body["password"]) == _password
            ? IssueTokens()
            : throw new SigurStubException(401, "AccessDenied", "Неверный логин или пароль");

    internal JsonObject Refresh(JsonObject body) =>
        _refreshTokens.Remove(Text(body["refreshToken"]) ?? "")
            ? IssueTokens()
            : throw new SigurStubException(401, "AccessDenied", "Неизвестный refresh-токен");

    internal bool IsIssued(string? token) => token != null && _tokens.Contains(token);

    internal List<JsonObject> List(string name, IQueryCollection query) =>
        Filter(name, _entities[name].Values.Select(o => View(name, o)), query);

    internal JsonObject Get(string name, int id) => View(name, Find(name, id));

    internal JsonObject Create(string name, JsonObject body)
    {
        var value = Text(body["value"]);
        if (name == "cards" && value != null && _entities[name].Values.Any(c => Text(c["value"]) == value))
            throw new SigurStubException(409, "DuplicateCodeKey", $"Карта с кодом {value} уже есть");
        var id = ++_lastIds[name];
        return View(name, _entities[name][id] = WithId(id, body));
    }

    internal JsonObject Update(string name, int id, JsonObject body)
    {
        var entity = Find(name, id);
        foreach (var (key, value) in body.Where(p => p.Key != "id"))
            entity[key] = value?.DeepClone();
        return View(name, entity);
    }

    internal List<JsonObject> UpdateMany(string name, JsonObject[] rows) =>
        rows.Where(r => _entities[name].ContainsKey(IdOf(r))).Select(r => Update(name, IdOf(r), r)).ToList();

    /// <summary>
    /// Removes the entity with its binding rows (a department with its child departments); returns what was removed
    /// </summary>
    internal List<JsonObject> Delete(string name, int id)
    {
        var removed = new List<JsonObject> { Get(name, id) };
        if (name == "cards" && HolderRow(id) != null)
            throw new SigurStubException(409, "DuplicateObject", $"Карта {id} привязана к владельцу");
        _entities[name].Remove(id);
        foreach (var (path, rows) in _bindings)
            foreach (var side in SidesOf(path).Where(s => s.Collection == name))
                rows.RemoveAll(r => IdOf(r, side.Field) == id);
        if (name == "departments")
            foreach (var child in _entities[name].Values.Where(o => (int?)o["parentId"] == id).Select(o => IdOf(o)).ToList())
                removed.AddRange(Delete(name, child));
        return removed;
    }

    internal List<JsonObject> DeleteMany(string name, JsonObject[] rows) =>
        rows.Where(r => _entities[name].ContainsKey(IdOf(r))).SelectMany(r => Delete(name, IdOf(r))).ToList();

    internal List<JsonObject> Bindings(string path, IQueryCollection query) =>
        Filter(path, _bindings[path].Select(r => r.DeepClone().AsObject()), query);

    /// <summary>
    /// Adds the rows; a row for the same pair of ids replaces the old one. A card belongs to one holder at most
    /// </summary>
    internal void Bind(string path, JsonObject[] rows)
    {
        var (left, right) = CheckIds(path, rows);
        foreach (var row in rows)
            if (right.Field == "cardId" && HolderRow(IdOf(row, "cardId")) is { } held && IdOf(held, left.Field) != IdOf(row, left.Field))
                throw new SigurStubException(409, "DuplicateObject", $"Карта {IdOf(row, "cardId")} уже привязана к другому владельцу");
        Unbind(path, rows);
        _bindings[path].AddRange(rows.DistinctBy(r => (IdOf(r, left.Field), IdOf(r, right.Field))));
    }

    internal void Unbind(string path, JsonObject[] rows)
    {
        var (left, right) = CheckIds(path, rows);
        foreach (var row in rows)
            _bindings[path].RemoveAll(r => IdOf(r, left.Field) == IdOf(row, left.Field) && IdOf(r, right.Field) == IdOf(row, right.Field));
    }

    /// <summary>
    /// Camel-case keys (the client may send "Id"), case-insensitive lookups
    /// </summary>
    internal static JsonObject Normalize(JsonObject body) =>
        new(body.Select(p => KeyValuePair.Create(JsonNamingPolicy.CamelCase.ConvertName(p.Key), p.Value?.DeepClone())), CaseInsensitive);

    private JsonObject IssueTokens()
    {
        var (token, refreshToken) = (Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
        _tokens.Add(token);
        _refreshTokens.Add(refreshToken);
        return new JsonObject { ["token"] = token, ["refreshToken"] = refreshToken };
    }

    /// <summary>
    /// Query filters of the contract: offset, limit, search, field=v or field=v1,v2, parentId with recursive
    /// </summary>
    private List<JsonObject> Filter(string name, IEnumerable<JsonObject> items, IQueryCollection query)
    {
        var recursive = string.Equals(query["recursive"], "true", StringComparison.OrdinalIgnoreCase);
        foreach (var (key, value) in query)
        {
            var values = value.ToString().Split(',');
            if (key.Equals("search", StringComparison.OrdinalIgnoreCase))
                items = items.Where(o => Text(o[name == "cards" ? "value" : "name"])?.Contains(value.ToString(), StringComparison.OrdinalIgnoreCase) == true);
            else if (key.Equals("parentId", StringComparison.OrdinalIgnoreCase) && recursive)
            {
                var ids = values.SelectMany(p => Descendants(name, int.Parse(p))).ToHashSet();
                items = items.Where(o => ids.Contains(IdOf(o)));
            }
            else if (!new[] { "offset", "limit", "recursive" }.Contains(key, StringComparer.OrdinalIgnoreCase))
                items = items.Where(o => values.Contains(Text(o[key]), StringComparer.OrdinalIgnoreCase));
        }

        return items.Skip(int.TryParse(query["offset"], out var offset) ? offset : 0)
            .Take(int.TryParse(query["limit"], out var limit) ? limit : int.MaxValue).ToList();
    }

    private List<int> Descendants(string name, int parentId)
    {
        var found = new List<int>();
        var level = new List<int> { parentId };
        while (level.Count > 0)
        {
            level = _entities[name].Values.Where(o => level.Contains((int?)o["parentId"] ?? 0)).Select(o => IdOf(o)).ToList();
            found.AddRange(level);
        }

        return found;
    }

    /// <summary>
    /// A copy of the entity; a card also gets its holder and the dates of its binding row
    /// </summary>
    private JsonObject View(string name, JsonObject entity)
    {
        var view = entity.DeepClone().AsObject();
        if (name == "departments")
            view["hasChildren"] = _entities[name].Values.Any(o => (int?)o["parentId"] == IdOf(view));
        if (name != "cards")
            return view;
        var row = HolderRow(IdOf(view));
        view["cardHolder"] = row == null ? null : row.ContainsKey("employeeId")
            ? new JsonObject { ["holderId"] = IdOf(row, "employeeId"), ["type"] = "EMP" }
            : new JsonObject { ["holderId"] = IdOf(row, "vehicleId"), ["type"] = "AUTO_OFFICIAL" };
        if (row != null)
            (view["startDate"], view["endDate"]) = (row["startDate"]?.DeepClone(), row["endDate"]?.DeepClone());
        return view;
    }

    private JsonObject? HolderRow(int cardId) =>
        _bindings["employees-cards"].Concat(_bindings["vehicles-cards"]).FirstOrDefault(r => IdOf(r, "cardId") == cardId);

    private JsonObject Find(string name, int id) =>
        _entities[name].GetValueOrDefault(id) ?? throw new SigurStubException(404, "ObjectNotFound", $"Нет объекта {name} с id {id}");

    /// <summary>
    /// Both sides of the path; 404 when a row names an entity that does not exist
    /// </summary>
    private ((string Collection, string Field) Left, (string Collection, string Field) Right) CheckIds(string path, JsonObject[] rows)
    {
        var sides = SidesOf(path);
        foreach (var row in rows)
            foreach (var (collection, field) in sides)
                Find(collection, IdOf(row, field));
        return (sides[0], sides[1]);
    }

    private static (string Collection, string Field)[] SidesOf(string path) => path.Split('-').Select(s => Sides[s]).ToArray();

    private static JsonObject WithId(int id, JsonObject body) =>
        new(body.Where(p => p.Key != "id").Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())).Prepend(KeyValuePair.Create("id", (JsonNode?)id)), CaseInsensitive);

    private static int IdOf(JsonObject o, string field = "id") => (int?)o[field] ?? 0;

    private static string? Text(JsonNode? node) => node?.ToString();
}
