// Stand-in for ES2 (Easy Save 2 plug-in): save files under Application.persistentDataPath, holding tagged values.
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES2
{
	public static bool Exists(string path)
	{
		return File.Exists(FullPath(path));
	}

	public static void Delete(string path)
	{
		string full = FullPath(path);
		if (File.Exists(full))
			File.Delete(full);
	}

	// A save file is one JSON object: each tag is a key, its value the saved value.
	internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

	internal static string FullPath(string path)
	{
		return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
	}

	internal static JsonObject ReadTags(string path)
	{
		string full = FullPath(path);
		if (!File.Exists(full))
			return new JsonObject();
		return JsonNode.Parse(File.ReadAllText(full)) as JsonObject ?? new JsonObject();
	}

	internal static void WriteTags(string path, JsonObject tags)
	{
		string full = FullPath(path);
		string folder = Path.GetDirectoryName(full);
		if (!string.IsNullOrEmpty(folder))
			Directory.CreateDirectory(folder);
		// Writes JSON text, unlike Easy Save 2, which writes binary.
		File.WriteAllText(full, tags.ToJsonString());
	}
}
