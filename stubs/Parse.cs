// Stand-in for Parse, the online database of scores: it keeps its objects in the JSON file that the
// setting PARSE_DB names, so that players started with other settings share one board, and answers
// queries at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse;

public class ParseObject
{
    private Dictionary<string, object> fields;

    public ParseObject(string className) : this(new Dictionary<string, object> { { "className", className } }) { }

    private ParseObject(Dictionary<string, object> fields) { this.fields = fields; }

    public object this[string key]
    {
        get { return fields[key]; }
        set { fields[key] = value; }
    }

    private static string file { get { return Environment.GetEnvironmentVariable("PARSE_DB") ?? "parse.json"; } }

    private static List<Dictionary<string, object>> load()
    {
        if (!File.Exists(file)) return new List<Dictionary<string, object>>();
        return JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(File.ReadAllText(file))
            .Select(r => r.ToDictionary(f => f.Key, f => f.Value.ValueKind == JsonValueKind.Number ? (object)f.Value.GetInt32() : f.Value.GetString()))
            .ToList();
    }

    public static ParseQuery GetQuery(string className)
    {
        return new ParseQuery(load().Where(r => r["className"].Equals(className)).Select(r => new ParseObject(r)));
    }

    public Task SaveAsync()
    {
        List<Dictionary<string, object>> records = load();
        if (!fields.ContainsKey("objectId")) fields["objectId"] = Guid.NewGuid().ToString("N");
        records.RemoveAll(r => r["objectId"].Equals(fields["objectId"]));
        records.Add(fields);
        // The file is written before this returns, whereas Parse sends the save over the network
        // and completes the task later.
        File.WriteAllText(file, JsonSerializer.Serialize(records));
        return Task.CompletedTask;
    }
}

public class ParseQuery
{
    private List<ParseObject> found;

    internal ParseQuery(IEnumerable<ParseObject> found) { this.found = found.ToList(); }

    public ParseQuery WhereEqualTo(string key, object value) { return new ParseQuery(found.Where(o => o[key].Equals(value))); }
    public ParseQuery WhereGreaterThan(string key, int value) { return new ParseQuery(found.Where(o => (int)o[key] > value)); }
    public ParseQuery WhereContainedIn(string key, IEnumerable<string> values) { return new ParseQuery(found.Where(o => values.Contains(o[key] as string))); }
    public ParseQuery OrderByDescending(string key) { return new ParseQuery(found.OrderByDescending(o => o[key])); }
    public ParseQuery Limit(int count) { return new ParseQuery(found.Take(count)); }
    /// <summary>
    /// These tasks are already complete, so .Result never waits, unlike Parse's network queries.
    /// </summary>
    public Task<IEnumerable<ParseObject>> FindAsync() { return Task.FromResult<IEnumerable<ParseObject>>(found); }
    public Task<int> CountAsync() { return Task.FromResult(found.Count); }
}
