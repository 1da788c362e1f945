// Stand-in for UnityEngine.PlayerPrefs (Unity engine): keys and values kept in PlayerPrefs.json under StandIn.Engine.PersistentFolder, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly JsonSerializerOptions s_Indented = new JsonSerializerOptions { WriteIndented = true };
		static Dictionary<string, int> s_Ints;

		static string FilePath
		{
			get { return Path.Combine(Engine.PersistentFolder, "PlayerPrefs.json"); }
		}

		static Dictionary<string, int> Ints
		{
			get
			{
				if (s_Ints == null)
				{
					string path = FilePath;
					s_Ints = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(path)) ?? new Dictionary<string, int>()
						: new Dictionary<string, int>();
				}
				return s_Ints;
			}
		}

		public static bool HasKey(string key)
		{
			return Ints.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			int value;
			return Ints.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value)
		{
			Ints[key] = value;
			// Written at once; Unity writes to disk on quit or PlayerPrefs.Save.
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Ints, s_Indented));
		}

		// The persistent folder changed: read the file there next time.
		internal static void Forget()
		{
			s_Ints = null;
		}
	}
}
