// Stand-in for UnityEngine.Resources (Unity engine): the project ships no Resources assets, so Load gives a blank placeholder of the asked type named after the path.
//
// A GameObject (or Object) asked for is an inactive-template GameObject (a prefab: nothing on it runs until it is instantiated),
// unless the host says the path names a picture (Engine.AssetTypeOf): then an untyped load gives that asset type;
// a component type is such a template carrying that component; a ScriptableObject or other asset type is a new blank one.
// The same path and type give the same placeholder until UnloadUnusedAssets.
using System;
using System.Collections.Generic;

using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		// An untyped load finds what the path holds: a picture (the host names picture folders) or a prefab.
		public static Object Load(string path)
		{
			Type asset = Engine.AssetTypeOf != null ? Engine.AssetTypeOf(path) : null;
			return Load(path, asset ?? typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (s_Loaded.TryGetValue(key, out asset) && asset != null)
				return asset;
			asset = Placeholder(path, systemTypeInstance);
			s_Loaded[key] = asset;
			return asset;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> entry in s_Loaded)
			{
				if (ReferenceEquals(entry.Value, assetToUnload))
					keys.Add(entry.Key);
			}
			foreach (string key in keys)
				s_Loaded.Remove(key);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			s_Loaded.Clear();
			AsyncOperation operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}

		internal static void Forget()
		{
			s_Loaded.Clear();
		}

		static Object Placeholder(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract && type != typeof(Object))
					return null;
				GameObject template = new GameObject(name);
				template.m_IsTemplate = true;
				if (Engine.PrefabBuilder != null)
					Engine.PrefabBuilder(path, template);
				if (type == typeof(Object) || type == typeof(GameObject))
					return template;
				return typeof(Transform) == type ? template.transform : template.AddComponent(type);
			}
			if (type.IsAbstract)
				return null;
			Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
				? ScriptableObject.CreateInstance(type)
				: (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
