// Stand-in for the "JSON Object" asset (Defective Studios): a parsed JSON value with indexers by key and
// by position, and `str` holding the value of a JSON string. The parsing is done by System.Text.Json.
// Text that does not parse gives a value without members: its indexers answer null, as for a missing key.
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
    readonly JsonNode mNode;

    // The value if this is a JSON string, else null.
    public string str;

    public JSONObject(string json)
    {
        try
        {
            mNode = string.IsNullOrEmpty(json) ? null : JsonNode.Parse(json);
        }
        catch (JsonException)
        {
            mNode = null;
        }
        SetStr();
    }

    JSONObject(JsonNode node)
    {
        mNode = node;
        SetStr();
    }

    void SetStr()
    {
        JsonValue value = mNode as JsonValue;
        string s;
        if (value != null && value.TryGetValue(out s))
            str = s;
    }

    // The member with that key, or null if this is not an object or has no such member.
    public JSONObject this[string key]
    {
        get
        {
            JsonObject obj = mNode as JsonObject;
            JsonNode child;
            if (obj == null || !obj.TryGetPropertyValue(key, out child) || child == null)
                return null;
            return new JSONObject(child);
        }
    }

    // The element at that position, or null if this is not an array or is shorter.
    public JSONObject this[int index]
    {
        get
        {
            JsonArray array = mNode as JsonArray;
            if (array == null || index < 0 || index >= array.Count || array[index] == null)
                return null;
            return new JSONObject(array[index]);
        }
    }
}
