// Stand-in for JsonFx (JsonFx.Json), the JSON library that the game's save data is written with:
// public fields of plain classes, lists, arrays, enums (by name) and dictionaries,
// with the JsonConverter hook (src/DateTimeConverter.cs). The parsing is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace JsonFx.Json
{
	public abstract class JsonConverter
	{
		public abstract bool CanConvert(Type t);
		public abstract Dictionary<string, object> WriteJson(Type type, object value);
		public abstract object ReadJson(Type type, Dictionary<string, object> value);
	}

	public class JsonWriter
	{
		public static string Serialize(object value, params JsonConverter[] converters)
		{
			JsonNode node = ToNode(value, converters);
			return node == null ? "null" : node.ToJsonString();
		}

		static JsonNode ToNode(object value, JsonConverter[] converters)
		{
			if (value == null) return null;

			Type type = value.GetType();
			foreach (JsonConverter converter in converters)
			{
				if (converter.CanConvert(type)) return ToNode(converter.WriteJson(type, value), converters);
			}

			if (type.IsEnum) return JsonValue.Create(value.ToString());
			if (value is string) return JsonValue.Create((string)value);
			if (value is bool) return JsonValue.Create((bool)value);
			if (type.IsPrimitive) return JsonNode.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));

			if (value is IDictionary)
			{
				JsonObject dictionary = new JsonObject();
				foreach (DictionaryEntry entry in (IDictionary)value) dictionary[entry.Key.ToString()] = ToNode(entry.Value, converters);
				return dictionary;
			}
			if (value is IEnumerable)
			{
				JsonArray array = new JsonArray();
				foreach (object item in (IEnumerable)value) array.Add(ToNode(item, converters));
				return array;
			}

			JsonObject obj = new JsonObject();
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) obj[field.Name] = ToNode(field.GetValue(value), converters);
			return obj;
		}
	}

	public class JsonReader
	{
		public static T Deserialize<T>(string json, params JsonConverter[] converters)
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return (T)FromElement(document.RootElement, typeof(T), converters);
			}
		}

		static object FromElement(JsonElement element, Type type, JsonConverter[] converters)
		{
			if (element.ValueKind == JsonValueKind.Null) return null;

			foreach (JsonConverter converter in converters)
			{
				if (converter.CanConvert(type)) return converter.ReadJson(type, (Dictionary<string, object>)FromElement(element, typeof(Dictionary<string, object>), converters));
			}

			// Into a slot typed object, a number, true or false comes back as its JSON text (a
			// string) in this stub, whereas JsonFx gives a number or a bool. The dictionaries
			// handed to a converter's ReadJson hold their values the same way.
			if (type == typeof(object)) type = element.ValueKind == JsonValueKind.Object ? typeof(Dictionary<string, object>) : (element.ValueKind == JsonValueKind.Array ? typeof(List<object>) : typeof(string));
			if (type == typeof(string)) return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
			if (type.IsEnum) return Enum.Parse(type, element.GetString());
			if (type == typeof(bool)) return element.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(element.GetDouble(), type, CultureInfo.InvariantCulture);

			if (type.IsArray)
			{
				Type itemType = type.GetElementType();
				Array array = Array.CreateInstance(itemType, element.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in element.EnumerateArray()) array.SetValue(FromElement(item, itemType, converters), i++);
				return array;
			}

			object result = Activator.CreateInstance(type, true);
			if (result is IDictionary)
			{
				Type valueType = type.IsGenericType ? type.GetGenericArguments()[1] : typeof(object);
				foreach (JsonProperty property in element.EnumerateObject()) ((IDictionary)result)[property.Name] = FromElement(property.Value, valueType, converters);
				return result;
			}
			if (result is IList)
			{
				Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
				foreach (JsonElement item in element.EnumerateArray()) ((IList)result).Add(FromElement(item, itemType, converters));
				return result;
			}

			foreach (JsonProperty property in element.EnumerateObject())
			{
				FieldInfo field = type.GetField(property.Name, BindingFlags.Public | BindingFlags.Instance);
				if (field != null) field.SetValue(result, FromElement(property.Value, field.FieldType, converters));
			}
			return result;
		}
	}
}
