// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle named N is the JSON file data/N.json, whose keys are asset names and whose values are ScriptableObjects' fields with "$type".
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new SerializedFieldsResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore
		});

		JObject m_Json;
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
			string name = NameFromPath(path);
			string file = Path.Combine(Engine.DataFolder, name + ".json");
			if (!File.Exists(file))
			{
				Debug.LogError("Unable to open archive file: " + name);
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = name;
			bundle.m_Json = JObject.Parse(File.ReadAllText(file));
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
				JProperty property = FindProperty(name);
				if (property == null)
					return null;
				asset = Create(property.Name, property.Value as JObject);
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

		JProperty FindProperty(string name)
		{
			foreach (JProperty property in m_Json.Properties())
			{
				if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
					return property;
			}
			return null;
		}

		static Object Create(string name, JObject data)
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
			JObject fields = (JObject)data.DeepClone();
			fields.Remove("$type");
			Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
				? ScriptableObject.CreateInstance(type)
				: (Object)Activator.CreateInstance(type, true);
			using (JsonReader reader = fields.CreateReader())
				s_Serializer.Populate(reader, asset);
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

		// Fills the fields Unity serializes: public ones and [SerializeField] ones.
		class SerializedFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = base.GetSerializableMembers(objectType);
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsDefined(typeof(SerializeField), true) && !members.Contains(f))
							members.Add(f);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				if (member is FieldInfo && member.IsDefined(typeof(SerializeField), true))
				{
					property.Readable = true;
					property.Writable = true;
				}
				return property;
			}
		}
	}
}
