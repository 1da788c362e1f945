/*
 * Stores local save data as two JSON files under Application.persistentDataPath, one for
 * application settings and one for user records, each a single JSON object keyed by string. Load
 * and Write work on an in-memory JsonObject that is read from disk on first use or when the data
 * path changes. Only Save writes the whole object back, so writes with no later Save are lost.
 * Values go through shared System.Text.Json options whose converter factory stores game classes by
 * reflecting over their fields, including private and inherited ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 로컬 저장 데이터 관리자
	/// Application 데이터(기기 설정)와 User 데이터(플레이 기록)를 각각 파일 하나에 키("?tag=이름")별로 저장한다.
	/// Write는 메모리에만 쓰고, Save를 불러야 파일(Application.persistentDataPath)에 기록된다.
	/// </summary>
	public static class SaveDataMgr
	{
		// 사용자가 고른 언어 (SystemLanguage 값, byte)
		public const string USER_LOCALIZE = "?tag=USER_LOCALIZE";

		/// <summary>
		/// Both files are held for the life of the process, and each is parsed on first access.
		/// </summary>
		private static SaveFile application = new SaveFile("ApplicationData.json");
		private static SaveFile user = new SaveFile("UserData.json");

		#region Application
		public static bool LoadApplicationData<T>(string key, out T value)
		{
			return application.Load(key, out value);
		}

		public static void WriteApplicationData<T>(string key, T value)
		{
			application.Write(key, value);
		}

		public static void SaveApplicationData()
		{
			application.Save();
		}
		#endregion

		#region User
		public static bool LoadUserData<T>(string key, out T value)
		{
			return user.Load(key, out value);
		}

		/// <summary>
		/// 저장된 게 없으면 false, value 는 빈 Dictionary
		/// </summary>
		public static bool LoadUserDictionaryData<TKey, TValue>(string key, out Dictionary<TKey, TValue> value)
		{
			// A stored JSON null also counts as missing, so the caller always gets a non-null
			// dictionary.
			if (user.Load(key, out value) && value != null)
				return true;

			value = new Dictionary<TKey, TValue>();
			return false;
		}

		public static bool LoadUserArrayData<T>(string key, out T[] value)
		{
			return user.Load(key, out value);
		}

		public static void WriteUserData<T>(string key, T value)
		{
			user.Write(key, value);
		}

		public static void WriteUserData<TKey, TValue>(string key, Dictionary<TKey, TValue> value)
		{
			user.Write(key, value);
		}

		public static void SaveUserData()
		{
			user.Save();
		}
		#endregion

		/// <summary>
		/// 저장 파일 하나: 키, 값(JSON)
		/// </summary>
		private class SaveFile
		{
			private readonly string fileName;
			private string loadedPath = null;
			private JsonObject data = null;

			public SaveFile(string file_name)
			{
				fileName = file_name;
			}

			private string FilePath
			{
				get { return Path.Combine(Application.persistentDataPath, fileName); }
			}

			// 저장 위치가 바뀌었거나 처음이면 파일에서 읽는다
			private JsonObject Data
			{
				get
				{
					string path = FilePath;
					// Reloads when nothing is cached or persistentDataPath now gives a different
					// path; unsaved writes in the old object are dropped at that point.
					if (data == null || loadedPath != path)
					{
						loadedPath = path;
						data = null;
						if (File.Exists(path))
						{
							try
							{
								// A root that is not an object, such as an array, becomes null
								// here, and so does an unparsable file after logging; both are
								// replaced by an empty object, which the next Save writes over the
								// file.
								data = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
							}
							catch (Exception e)
							{
								Debug.LogError(Util.AppendString("SaveDataMgr: broken save file ", path, " ", e.Message));
							}
						}
						if (data == null)
							data = new JsonObject();
					}
					return data;
				}
			}

			public bool Load<T>(string key, out T value)
			{
				value = default(T);

				JsonNode node = null;
				// A null key, a missing key and a stored JSON null all return false, with value at
				// its default.
				if (key == null || Data.TryGetPropertyValue(key, out node) == false || node == null)
					return false;

				try
				{
					// A type mismatch, such as a stored string read as an int, is caught, logged
					// and reported as false.
					value = node.Deserialize<T>(SerializeOptions);
					return true;
				}
				catch (Exception e)
				{
					Debug.LogWarning(Util.AppendString("SaveDataMgr: cannot read ", key, " as ", typeof(T).Name, " ", e.Message));
					value = default(T);
					return false;
				}
			}

			public void Write<T>(string key, T value)
			{
				// Replaces any earlier value for the key; nothing reaches disk until Save.
				Data[key] = JsonSerializer.SerializeToNode(value, SerializeOptions);
			}

			public void Save()
			{
				string path = FilePath;
				// Creates the folder first because WriteAllText needs an existing directory; the
				// whole file is rewritten each time.
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, Data.ToJsonString(SerializeOptions));
			}
		}

		#region Serialize
		/// <summary>
		/// Built once on first use and shared by both files and by the nested field conversion.
		/// </summary>
		private static JsonSerializerOptions options = null;
		internal static JsonSerializerOptions SerializeOptions
		{
			get
			{
				if (options == null)
				{
					options = new JsonSerializerOptions();
					options.WriteIndented = true;
					// IncludeFields covers public fields of types the factory declines, such as
					// structs; the factory's converter handles class fields.
					options.IncludeFields = true;
					options.Converters.Add(new FieldObjectConverterFactory());
				}
				return options;
			}
		}

		/// <summary>
		/// 게임 클래스(ItemSet 등)는 필드(비공개 포함)를 그대로 저장하고 복원한다
		/// </summary>
		private class FieldObjectConverterFactory : JsonConverterFactory
		{
			public override bool CanConvert(Type type)
			{
				// Declines value types, strings, arrays, collections such as List and Dictionary,
				// and any type whose namespace starts with System. A type with no namespace gets
				// an empty string and is accepted.
				if (type.IsClass == false || type == typeof(string) || type.IsArray)
					return false;
				if (typeof(IEnumerable).IsAssignableFrom(type))
					return false;
				string ns = type.Namespace ?? string.Empty;
				return ns.StartsWith("System") == false;
			}

			public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options)
			{
				// Builds FieldObjectConverter for the exact type by reflection; the class
				// constraint holds because CanConvert accepts only classes.
				return (JsonConverter)Activator.CreateInstance(typeof(FieldObjectConverter<>).MakeGenericType(type));
			}
		}

		private class FieldObjectConverter<T> : JsonConverter<T> where T : class
		{
			private static List<FieldInfo> GetFields()
			{
				List<FieldInfo> fields = new List<FieldInfo>();
				// Walks from T up through its base types and stops before object. DeclaredOnly
				// keeps each level from listing inherited fields again, so derived fields come
				// first, followed by base fields.
				for (Type t = typeof(T); t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Fields marked NonSerialized are left out of both reading and writing.
						if (field.IsNotSerialized == false)
							fields.Add(field);
					}
				}
				return fields;
			}

			public override T Read(ref Utf8JsonReader reader, Type type_to_convert, JsonSerializerOptions options)
			{
				if (reader.TokenType == JsonTokenType.Null)
					return null;

				JsonObject json = JsonNode.Parse(ref reader) as JsonObject;
				if (json == null)
					return null;

				// Creates the object without running any constructor or field initializer, so
				// fields absent from the JSON stay at their zero or null defaults.
				T result = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
				foreach (FieldInfo field in GetFields())
				{
					JsonNode node = null;
					// JSON properties are matched to fields by exact name; extra properties and
					// JSON nulls are ignored.
					if (json.TryGetPropertyValue(field.Name, out node) && node != null)
						field.SetValue(result, node.Deserialize(field.FieldType, options));
				}
				return result;
			}

			public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
			{
				writer.WriteStartObject();
				foreach (FieldInfo field in GetFields())
				{
					writer.WritePropertyName(field.Name);
					// Serializes with the declared field type, so a nested game class goes through
					// this same converter factory.
					JsonSerializer.Serialize(writer, field.GetValue(value), field.FieldType, options);
				}
				writer.WriteEndObject();
			}
		}
		#endregion
	}
}
