// Stand-in for ES2Writer (Easy Save 2 plug-in): collects tagged values and writes them into the save file on Save.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

public class ES2Writer : IDisposable
{
	private readonly string path;
	private readonly Dictionary<string, JsonNode> pending = new Dictionary<string, JsonNode>();

	private ES2Writer(string path)
	{
		this.path = path;
	}

	public static ES2Writer Create(string path)
	{
		return new ES2Writer(path);
	}

	public void Write<T>(T value, string tag)
	{
		pending[tag] = JsonSerializer.SerializeToNode(value, ES2.Json);
	}

	public void Write<T>(List<T> value, string tag)
	{
		pending[tag] = JsonSerializer.SerializeToNode(value, ES2.Json);
	}

	// Tags already in the file stay unless written again.
	public void Save()
	{
		var tags = ES2.ReadTags(path);
		foreach (KeyValuePair<string, JsonNode> pair in pending)
			tags[pair.Key] = pair.Value;
		ES2.WriteTags(path, tags);
		pending.Clear();
	}

	public void Dispose()
	{
		pending.Clear();
	}
}
