/*
 * Stand-in for the JsonNode plug-in (global namespace): a read-only view of parsed JSON with
 * indexers, Count, Get<T> and foreach, parsed with System.Text.Json.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JsonNode : IEnumerable<JsonNode>
{
	readonly JsonElement element;

	JsonNode(JsonElement element) { this.element = element; }

	public static JsonNode Parse(string json)
	{
		using (JsonDocument doc = JsonDocument.Parse(json)) return new JsonNode(doc.RootElement.Clone());
	}

	public JsonNode this[int index] { get { return new JsonNode(element[index]); } }

	public JsonNode this[string key]
	{
		get
		{
			if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement v)) return new JsonNode(v);
			throw new KeyNotFoundException("JsonNode has no key " + key);
		}
	}

	public int Count
	{
		get { return element.ValueKind == JsonValueKind.Array ? element.GetArrayLength() : element.ValueKind == JsonValueKind.Object ? element.EnumerateObject().Count() : 0; }
	}

	public T Get<T>()
	{
		object v;
		if (typeof(T) == typeof(string)) v = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
		else if (typeof(T) == typeof(long)) v = element.GetInt64();
		else if (typeof(T) == typeof(double)) v = element.GetDouble();
		else if (typeof(T) == typeof(bool)) v = element.GetBoolean();
		else throw new NotSupportedException("JsonNode.Get<" + typeof(T).Name + ">");
		return (T)v;
	}

	public IEnumerator<JsonNode> GetEnumerator()
	{
		IEnumerable<JsonElement> items = element.ValueKind == JsonValueKind.Array ? element.EnumerateArray() : element.EnumerateObject().Select(p => p.Value);
		return items.Select(e => new JsonNode(e)).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
