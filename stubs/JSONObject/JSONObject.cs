// Stand-in for the JSONObject library: a read-only JSON tree whose parsing is done by System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL
	}

	public Type type = Type.NULL;
	public double n;
	public string str;
	public bool b;
	public List<JSONObject> list;
	public string originalNumber;

	private Dictionary<string, JSONObject> fields;
	private string text = "null";

	// The depth and strictness arguments change nothing here: System.Text.Json reads the whole text.
	// Text that is not JSON gives a JSON-null node.
	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(str))
			{
				Read(doc.RootElement);
			}
		}
		catch (JsonException)
		{
		}
	}

	private JSONObject(JsonElement element)
	{
		Read(element);
	}

	private void Read(JsonElement element)
	{
		text = element.GetRawText();
		switch (element.ValueKind)
		{
			case JsonValueKind.String:
				type = Type.STRING;
				str = element.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = element.GetDouble();
				originalNumber = text;
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = element.GetBoolean();
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(new JSONObject(item));
				}
				break;
			case JsonValueKind.Object:
				type = Type.OBJECT;
				fields = new Dictionary<string, JSONObject>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					fields[property.Name] = new JSONObject(property.Value);
				}
				break;
		}
	}

	public float f
	{
		get { return (float)n; }
	}

	public bool IsNull
	{
		get { return type == Type.NULL; }
	}

	// A missing key, or any key of a node that is not an object, gives null.
	public JSONObject this[string key]
	{
		get
		{
			JSONObject value = null;
			if (fields != null)
			{
				fields.TryGetValue(key, out value);
			}
			return value;
		}
	}

	public bool HasField(string key)
	{
		return fields != null && fields.ContainsKey(key);
	}

	// Gives the node's JSON text as it stood in the parsed reply.
	public string Print(bool pretty, bool fullPrecision)
	{
		return text;
	}

	public override string ToString()
	{
		return text;
	}

	public static implicit operator bool(JSONObject o)
	{
		return o != null;
	}
}
