// Stand-in for the JSONObject library (an outside JSON library that no registry serves): a small
// replacement on System.Text.Json with the members the game calls.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    /// <summary>The game names this namespace in a using; nothing in it is called.</summary>
    internal static class Namespace { }
}

public class JSONObject
{
    private readonly JsonNode node;

    public JSONObject() { node = new JsonObject(); }
    public JSONObject(string json) { node = JsonNode.Parse(json); }
    public JSONObject(JSONObject[] items) { node = new JsonArray(items.Select(i => i.node.DeepClone()).ToArray()); }
    private JSONObject(JsonNode node) { this.node = node; }

    /// <summary>The items of an array.</summary>
    public List<JSONObject> list { get { return node.AsArray().Select(n => new JSONObject(n)).ToList(); } }

    /// <summary>The fields of an object, each value as text.</summary>
    public Dictionary<string, string> ToDictionary()
    {
        return node.AsObject().ToDictionary(p => p.Key, p => p.Value == null ? null
            : p.Value.GetValueKind() == JsonValueKind.String ? p.Value.GetValue<string>() : p.Value.ToJsonString());
    }

    public void AddField(string name, string value) { node[name] = value; }
    public override string ToString() { return node.ToJsonString(); }
    public static implicit operator bool(JSONObject o) { return o != null; }
}
