// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle named N is the JSON file data/N.json, whose keys are asset names and whose values are ScriptableObjects' fields with "$type".
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		// Enums may be given as numbers or as names.
		static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
		{
			IncludeFields = true,
			PropertyNameCaseInsensitive = true,
			Converters = { new JsonStringEnumConverter() },
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { AddSerializedFields } }
		};

		JsonObject m_Json;
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		// The bundle name is the last segment of the path or URL, without any query.
		internal static string NameFromPath(string path)
		{
			int query = path.IndexOf('?');
			if (query >= 0)
				path = path.Substring(0, query);
			path = path.TrimEnd('/', '\\');
			int slash = Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
			return path.Substring(slash + 1);
		}

		// Null when data/ has no such bundle.
		public static AssetBundle LoadFromFile(string path)
		{
			// Only the last path segment is used, so folders and any URL query are ignored, unlike
			// Unity, which opens the path as given.
			string name = NameFromPath(path);
			string file = Path.Combine(Engine.DataFolder, name + ".json");
			if (!File.Exists(file))
			{
				Debug.LogError("Unable to open archive file: " + name);
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = name;
			bundle.m_Json = JsonNode.Parse(File.ReadAllText(file)).AsObject();
			return bundle;
		}

		// The asset of that name (case ignored), or null if the bundle has none.
		public Object LoadAsset(string name)
		{
			if (m_Json == null)
				return null;
			Object asset;
			if (!m_Loaded.TryGetValue(name, out asset))
			{
				string key = FindKey(name);
				if (key == null)
					return null;
				asset = Create(key, m_Json[key] as JsonObject);
				m_Loaded[name] = asset;
			}
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in m_Loaded.Values)
				{
					if (asset != null)
						asset.m_Destroyed = true;
				}
			}
			m_Loaded.Clear();
			m_Json = null;
		}

		string FindKey(string name)
		{
			foreach (KeyValuePair<string, JsonNode> property in m_Json)
			{
				if (string.Equals(property.Key, name, StringComparison.OrdinalIgnoreCase))
					return property.Key;
			}
			return null;
		}

		static Object Create(string name, JsonObject data)
		{
			if (data == null)
				return null;
			string typeName = (string)data["$type"];
			Type type = typeName == null ? null : FindType(typeName);
			if (type == null || !typeof(Object).IsAssignableFrom(type))
			{
				Debug.LogError("Asset " + name + ": unknown type " + typeName);
				return null;
			}
			JsonObject fields = (JsonObject)data.DeepClone();
			fields.Remove("$type");
			Object asset = (Object)fields.Deserialize(type, s_Options);
			asset.name = name;
			return asset;
		}

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		static Type FindType(string fullName)
		{
			Type found;
			if (s_Types.TryGetValue(fullName, out found))
				return found;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = assembly.GetType(fullName);
				if (found != null)
					break;
			}
			s_Types[fullName] = found;
			return found;
		}

		// Fills the fields Unity serializes: public ones and [SerializeField] ones. An asset itself is made as the engine makes it.
		static void AddSerializedFields(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object)
				return;
			Type type = info.Type;
			if (typeof(Object).IsAssignableFrom(type))
			{
				info.CreateObject = () => typeof(ScriptableObject).IsAssignableFrom(type)
					? ScriptableObject.CreateInstance(type)
					: Activator.CreateInstance(type, true);
			}
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsDefined(typeof(SerializeField), true))
						continue;
					JsonPropertyInfo property = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
					property.Get = f.GetValue;
					property.Set = f.SetValue;
					info.Properties.Add(property);
				}
			}
		}
	}
}
