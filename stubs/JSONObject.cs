// Stand-in for the JSONObject library (the engine-side JSON object class): parses through System.Text.Json, writes compact JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public delegate void FieldNotFound(string name);

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public bool b;

    // Whole numbers are kept exactly and written without a fraction.
    private long i;
    private bool useInt;

    public bool IsNull { get { return type == Type.NULL; } }
    public bool IsArray { get { return type == Type.ARRAY; } }

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        SetType(t);
    }

    // Text that does not parse leaves a NULL object.
    public JSONObject(string json)
    {
        Parse(json);
    }

    // Null when the text does not parse.
    public static JSONObject Create(string json)
    {
        JSONObject obj = new JSONObject();
        return obj.Parse(json) ? obj : null;
    }

    private bool Parse(string json)
    {
        if (string.IsNullOrEmpty(json)) return false;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Read(doc.RootElement);
            }
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    public static JSONObject CreateStringObject(string val)
    {
        JSONObject obj = new JSONObject(Type.STRING);
        obj.str = val;
        return obj;
    }

    private static JSONObject Number(long val)
    {
        JSONObject obj = new JSONObject(Type.NUMBER);
        obj.i = val;
        obj.n = val;
        obj.useInt = true;
        return obj;
    }

    private static JSONObject Bool(bool val)
    {
        JSONObject obj = new JSONObject(Type.BOOL);
        obj.b = val;
        return obj;
    }

    private void SetType(Type t)
    {
        type = t;
        list = t == Type.OBJECT || t == Type.ARRAY ? new List<JSONObject>() : null;
        keys = t == Type.OBJECT ? new List<string>() : null;
    }

    private void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                SetType(Type.OBJECT);
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    JSONObject child = new JSONObject();
                    child.Read(p.Value);
                    keys.Add(p.Name);
                    list.Add(child);
                }
                break;
            case JsonValueKind.Array:
                SetType(Type.ARRAY);
                foreach (JsonElement item in e.EnumerateArray())
                {
                    JSONObject child = new JSONObject();
                    child.Read(item);
                    list.Add(child);
                }
                break;
            case JsonValueKind.String:
                SetType(Type.STRING);
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                SetType(Type.NUMBER);
                if (e.TryGetInt64(out i))
                {
                    useInt = true;
                    n = i;
                }
                else
                {
                    n = (float)e.GetDouble();
                }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                SetType(Type.BOOL);
                b = e.GetBoolean();
                break;
            default:
                SetType(Type.NULL);
                break;
        }
    }

    public void Add(int val)
    {
        Add(Number(val));
    }

    /// <summary>
    /// A null argument is stored here as a NULL element, whereas the library's Add does nothing
    /// when given null. Only a NULL object is turned into an array here. On a STRING, NUMBER or
    /// BOOL object `list` is null, so this call throws.
    /// </summary>
    public void Add(JSONObject obj)
    {
        if (type == Type.NULL) SetType(Type.ARRAY);
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val)
    {
        AddField(name, CreateStringObject(val));
    }

    public void AddField(string name, int val)
    {
        AddField(name, Number(val));
    }

    public void AddField(string name, bool val)
    {
        AddField(name, Bool(val));
    }

    /// <summary>
    /// A null argument is stored here as a NULL field, whereas the library's AddField does nothing
    /// when given null. Only a NULL object becomes an OBJECT. On an ARRAY `keys` is null, so this
    /// throws, where the library turns the array into an object keyed by each element's index.
    /// </summary>
    public void AddField(string name, JSONObject obj)
    {
        if (type == Type.NULL) SetType(Type.OBJECT);
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    public JSONObject GetField(string name)
    {
        if (keys == null) return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public bool HasField(string name)
    {
        return keys != null && keys.Contains(name);
    }

    public bool GetField(ref string field, string name, FieldNotFound fail = null)
    {
        JSONObject obj = GetField(name);
        if (obj != null && obj.type == Type.STRING)
        {
            field = obj.str;
            return true;
        }
        if (fail != null) fail(name);
        return false;
    }

    public bool GetField(ref int field, string name, FieldNotFound fail = null)
    {
        JSONObject obj = GetField(name);
        if (obj != null && obj.type == Type.NUMBER)
        {
            field = obj.useInt ? (int)obj.i : (int)obj.n;
            return true;
        }
        if (fail != null) fail(name);
        return false;
    }

    public bool GetField(ref float field, string name, FieldNotFound fail = null)
    {
        JSONObject obj = GetField(name);
        if (obj != null && obj.type == Type.NUMBER)
        {
            field = obj.n;
            return true;
        }
        if (fail != null) fail(name);
        return false;
    }

    public bool GetField(ref bool field, string name, FieldNotFound fail = null)
    {
        JSONObject obj = GetField(name);
        if (obj != null && obj.type == Type.BOOL)
        {
            field = obj.b;
            return true;
        }
        if (fail != null) fail(name);
        return false;
    }

    public JSONObject this[string name]
    {
        get { return GetField(name); }
    }

    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    private void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.OBJECT:
                sb.Append('{');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    WriteString(sb, keys[k]);
                    sb.Append(':');
                    list[k].Write(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    list[k].Write(sb);
                }
                sb.Append(']');
                break;
            case Type.STRING:
                WriteString(sb, str);
                break;
            case Type.NUMBER:
                sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.BAKED:
                sb.Append(str);
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private static void WriteString(StringBuilder sb, string s)
    {
        if (s == null)
        {
            sb.Append("null");
            return;
        }
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    public static implicit operator bool(JSONObject obj)
    {
        return (object)obj != null;
    }
}
