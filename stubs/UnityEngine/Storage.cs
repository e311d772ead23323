// Stand-in for Unity's serialization rules, PlayerPrefs (a JSON file) and JsonUtility (System.Text.Json).
// Own code written from this project's callers, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine;

internal static class Serial
{
	static readonly Dictionary<Type, FieldInfo[]> s_Fields = new();

	// Fields Unity serializes: public or [SerializeField], not [NonSerialized] or readonly, of a serializable type; base first.
	internal static FieldInfo[] Fields(Type type)
	{
		if (s_Fields.TryGetValue(type, out var cached)) return cached;
		var chain = new List<Type>();
		for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
			chain.Insert(0, t);
		return s_Fields[type] = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)).ToArray();
	}

	internal static bool IsObject(Type t) => typeof(Object).IsAssignableFrom(t);
	internal static bool HoldsObjects(Type t) => IsObject(t) || (Elem(t) is Type e && IsObject(e));
	internal static Type Elem(Type t) => t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
		: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
	// A [Serializable] class or struct (not a collection, delegate, asset or System type).
	internal static bool Custom(Type t)
		=> !t.IsPrimitive && !t.IsEnum && !t.IsArray && !t.IsAbstract && !t.IsInterface && !IsObject(t) && !typeof(Delegate).IsAssignableFrom(t)
			&& t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
	static bool Single(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || IsObject(t) || Custom(t);
	static bool Serializable(Type t) => Elem(t) is Type e ? Elem(e) == null && Single(e) : Single(t);
	internal static object New(Type t)
	{
		try { return Activator.CreateInstance(t, true); } catch (Exception) { return null; }
	}

	// As Unity's loader does: null strings, arrays, lists and [Serializable] classes get empty values.
	internal static void FillDefaults(object o, int depth)
	{
		foreach (var f in Fields(o.GetType()))
		{
			var t = f.FieldType;
			if (depth > 7 || f.GetValue(o) != null) continue;
			object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
				: Elem(t) != null ? Activator.CreateInstance(t) : Custom(t) && !t.IsValueType ? New(t) : null;
			if (v == null) continue;
			if (Custom(t)) FillDefaults(v, depth + 1);
			f.SetValue(o, v);
		}
	}

	// Copies serialized fields; references to objects in the map are re-pointed to their copies.
	internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
	{
		foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
	}

	static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
	{
		if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
		if (v == null || !(Elem(t) is Type e)) 
		{
			if (v == null || !Custom(t)) return v;
			var copy = depth > 10 ? null : t.IsValueType ? Activator.CreateInstance(t) : New(t);
			if (copy != null) CopyFields(v, copy, map, depth + 1);
			return copy;
		}
		return Collection(t, ((IList)v).Cast<object>().Select(x => Copy(x, e, map, depth)).ToList());
	}

	// An array or List<> of type t holding items.
	internal static IList Collection(Type t, List<object> items)
	{
		var list = t.IsArray ? Array.CreateInstance(Elem(t), items.Count) : (IList)Activator.CreateInstance(t);
		for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
		return list;
	}
}

public static class PlayerPrefs
{
	static string s_Path;
	static Dictionary<string, int> s_Values = new();

	internal static void Invalidate() => s_Path = null;

	// Reads PlayerPrefs.json under Application.persistentDataPath when that path changed.
	static void Load()
	{
		// Values live in a JSON file under persistentDataPath here, whereas Unity keeps
		// PlayerPrefs in platform storage such as the Windows registry or a preferences file
		// outside that folder.
		var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		if (path == s_Path) return;
		s_Path = path;
		s_Values = new();
		try { if (File.Exists(path)) s_Values = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(path)); }
		catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message); }
	}

	public static int GetInt(string key, int defaultValue = 0) { Load(); return s_Values.TryGetValue(key, out var v) ? v : defaultValue; }

	// Written at once, so a later start on the same folder reads it back.
	public static void SetInt(string key, int value)
	{
		Load();
		s_Values[key] = value;
		// Each set rewrites the whole file here; Unity writes to disk only on PlayerPrefs.Save or
		// when the application quits.
		File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
	}
}

public static class JsonUtility
{
	static readonly object Skip = new();

	public static string ToJson(object obj, bool prettyPrint = false)
	{
		if (obj == null) return "";
		using var stream = new MemoryStream();
		using (var w = new Utf8JsonWriter(stream, new() { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			Write(w, obj, obj.GetType(), 0);
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	public static T FromJson<T>(string json)
	{
		var t = typeof(T);
		if (Serial.IsObject(t)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{t.Name}'.");
		var o = t.IsValueType ? Activator.CreateInstance(t) : Serial.New(t);
		if (o == null || string.IsNullOrWhiteSpace(json)) return default;
		if (!t.IsValueType) Serial.FillDefaults(o, 0);
		FromJsonOverwrite(json, o);
		return (T)o;
	}

	// Sets only the fields present in the JSON; collections and [Serializable] objects are replaced by new instances.
	public static void FromJsonOverwrite(string json, object objectToOverwrite)
	{
		if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
		if (string.IsNullOrWhiteSpace(json)) return;
		// Malformed JSON throws System.Text.Json's JsonException here, where Unity's JsonUtility
		// throws an ArgumentException.
		using var doc = JsonDocument.Parse(json, new() { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
		ReadInto(doc.RootElement, objectToOverwrite, 0);
	}

	// Asset references (Sprite, GameObject, components...) are neither written nor read; neither is Behaviour.enabled.
	static IEnumerable<FieldInfo> Fields(object o) => Serial.Fields(o.GetType()).Where(f => f.DeclaringType != typeof(Behaviour) && !Serial.HoldsObjects(f.FieldType));

	static void Write(Utf8JsonWriter w, object v, Type t, int depth)
	{
		if (Serial.Elem(t) is Type e)
		{
			w.WriteStartArray();
			foreach (var x in (IList)v ?? Array.Empty<object>()) Write(w, x, e, depth);
			w.WriteEndArray();
		}
		else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
		else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
		else if (t == typeof(float)) w.WriteNumberValue(float.IsFinite((float)v) ? (float)v : 0);
		else if (t == typeof(double)) w.WriteNumberValue(double.IsFinite((double)v) ? (double)v : 0);
		else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
		else
		{
			w.WriteStartObject();
			if ((v ??= Serial.New(t)) != null && depth <= 10)
				foreach (var f in Fields(v)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), f.FieldType, depth + 1); }
			w.WriteEndObject();
		}
	}

	static void ReadInto(JsonElement e, object o, int depth)
	{
		if (e.ValueKind != JsonValueKind.Object) return;
		foreach (var f in Fields(o))
			if (e.TryGetProperty(f.Name, out var v) && Read(v, f.FieldType, depth) is var value && value != Skip) f.SetValue(o, value);
	}

	static object Read(JsonElement e, Type t, int depth)
	{
		var k = e.ValueKind;
		try
		{
			if (Serial.Elem(t) is Type el)
				return k != JsonValueKind.Array ? Skip : Serial.Collection(t, e.EnumerateArray().Select(x => Read(x, el, depth))
					.Select(x => x == Skip ? (el.IsValueType ? Activator.CreateInstance(el) : null) : x).ToList());
			if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : k == JsonValueKind.Null ? "" : e.GetRawText();
			if (t == typeof(bool)) return k == JsonValueKind.True || (k == JsonValueKind.Number && e.GetDouble() != 0);
			if (t.IsEnum) return k == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : k == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt64()) : Skip;
			if (t.IsPrimitive)
			{
				if (k == JsonValueKind.Number && t != typeof(float) && t != typeof(double) && e.TryGetInt64(out var l)) return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
				double d = k == JsonValueKind.Number ? e.GetDouble() : k == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : double.NaN;
				return double.IsNaN(d) ? Skip : Convert.ChangeType(t == typeof(float) || t == typeof(double) ? d : Math.Truncate(d), t, CultureInfo.InvariantCulture);
			}
			if (Serial.Custom(t) && k == JsonValueKind.Object && depth <= 10 && (t.IsValueType ? Activator.CreateInstance(t) : Serial.New(t)) is object o)
			{
				if (!t.IsValueType) Serial.FillDefaults(o, 0);
				ReadInto(e, o, depth + 1);
				return o;
			}
		}
		catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is InvalidCastException) { }
		return Skip;
	}
}
