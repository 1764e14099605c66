// Replacement for the JSONObject library the game's scripts use, written from their calls and
// handing the JSON work on to Newtonsoft.Json. ToString gives compact JSON: strings quoted, numbers
// and bools bare (the scripts trim the quotes themselves).
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	JToken token;

	/// <summary>An empty object.</summary>
	public static JSONObject obj => new JSONObject(Type.OBJECT);

	public JSONObject() : this(Type.OBJECT) { }
	public JSONObject(Type t) { token = t == Type.ARRAY ? new JArray() : t == Type.OBJECT ? new JObject() : JValue.CreateNull(); }
	public JSONObject(string json) { token = Parse(json); }
	JSONObject(JToken t) { token = t; }

	static JToken Parse(string json)
	{
		if (string.IsNullOrEmpty(json)) return JValue.CreateNull();
		try
		{
			using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
			return JToken.ReadFrom(reader);
		}
		catch (JsonException) { return JValue.CreateNull(); }
	}

	JObject AsObject()
	{
		if (!(token is JObject))
		{
			var o = new JObject();
			if (token.Parent is JProperty p) p.Value = o;
			else if (token.Parent is JArray a) a[a.IndexOf(token)] = o;
			token = o;
		}
		return (JObject)token;
	}

	void Put(string name, JToken value) => AsObject()[name] = value;
	public void AddField(string name, string value) => Put(name, value == null ? JValue.CreateNull() : new JValue(value));
	public void AddField(string name, bool value) => Put(name, new JValue(value));
	public void AddField(string name, int value) => Put(name, new JValue(value));
	public void AddField(string name, long value) => Put(name, new JValue(value));
	public void AddField(string name, float value) => Put(name, new JValue(value));
	/// <summary>
	/// An object that is already inside another one is added as a copy, so changes made to it later
	/// do not show here, while a free-standing one is put in itself and stays shared. The library
	/// keeps a reference to the added object in both cases.
	/// </summary>
	public void AddField(string name, JSONObject value) => Put(name, value == null ? JValue.CreateNull() : value.token.Parent == null ? value.token : value.token.DeepClone());

	/// <summary>The field, or null when there is none.</summary>
	public JSONObject GetField(string name) => token is JObject o && o.TryGetValue(name, out JToken v) ? new JSONObject(v) : null;
	public bool HasField(string name) => token is JObject o && o.ContainsKey(name);

	public int Count => token is JContainer c ? c.Count : 0;
	public JSONObject this[int index] => token is JArray a ? new JSONObject(a[index]) : token is JObject o ? new JSONObject(o.Properties().ElementAt(index).Value) : null;

	public void Add(JSONObject value)
	{
		if (!(token is JArray))
		{
			var a = new JArray();
			if (token.Parent is JProperty p) p.Value = a;
			token = a;
		}
		((JArray)token).Add(value == null ? JValue.CreateNull() : value.token.Parent == null ? value.token : value.token.DeepClone());
	}

	public void Clear()
	{
		if (token is JContainer c) c.RemoveAll();
	}

	public override string ToString()
	{
		var sw = new StringWriter(CultureInfo.InvariantCulture);
		using (var w = new JsonTextWriter(sw) { Formatting = Formatting.None, Culture = CultureInfo.InvariantCulture }) token.WriteTo(w);
		return sw.ToString();
	}
}
