// Stand-in for UnityEngine.Material (Unity engine): keeps its shader, textures, colours and floats by property name; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		/// <summary>
		/// Unity has no parameterless constructor but offers a public Material(Shader), which this
		/// stub lacks.
		/// </summary>
		internal Material()
		{
		}

		// A copy of the source's shader and properties.
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, float> p in source.m_Floats) m_Floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Color> p in source.m_Colors) m_Colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.m_Textures) m_Textures[p.Key] = p.Value;
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// The stand-in's shader takes every property the game's shaders have.
		public bool HasProperty(string propertyName) { return !string.IsNullOrEmpty(propertyName); }

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float value;
			return m_Floats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }

		public Color GetColor(string propertyName)
		{
			Color value;
			return m_Colors.TryGetValue(propertyName, out value) ? value : Color.white;
		}

		public void SetTexture(string propertyName, Texture value) { m_Textures[propertyName] = value; }

		/// <summary>
		/// Private here, whereas Unity's Material.GetTexture(string) is public.
		/// </summary>
		Texture GetTexture(string propertyName)
		{
			Texture value;
			return m_Textures.TryGetValue(propertyName, out value) ? value : null;
		}
	}
}
