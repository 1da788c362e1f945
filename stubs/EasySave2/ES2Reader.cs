// Stand-in for ES2Reader (Easy Save 2 plug-in): reads tagged values back from a save file.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

public class ES2Reader : IDisposable
{
	private readonly string path;
	private JsonObject tags;

	private ES2Reader(string path)
	{
		this.path = path;
		tags = ES2.ReadTags(path);
	}

	public static ES2Reader Create(string path)
	{
		return new ES2Reader(path);
	}

	public T Read<T>(string tag)
	{
		return Find(tag).Deserialize<T>(ES2.Json);
	}

	public List<T> ReadList<T>(string tag)
	{
		return Find(tag).Deserialize<List<T>>(ES2.Json);
	}

	public void Dispose()
	{
		tags = null;
	}

	private JsonNode Find(string tag)
	{
		JsonNode node;
		if (tags == null || !tags.TryGetPropertyValue(tag, out node))
			throw new InvalidOperationException("ES2: tag '" + tag + "' is not in " + path);
		return node;
	}
}
