// Stand-in for UnityEngine.LayerMask (Unity engine): layer bit masks and the project's fixed table of layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		// The project's layers: Unity's built-in ones, then the game's own from 8 on.
		static readonly string[] s_Names = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"ground", "wall", "player", "nightmare", "fallen", "giant", "fairy", "dummy",
			"dead", "breakable", "debris", "picker", "projectile", "trigger", "", "",
			"", "", "", "", "", "", "", ""
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

		// The layer's index, or -1 when no layer has that name.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < s_Names.Length; i++)
			{
				if (s_Names[i] == layerName) return i;
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_Names.Length) return "";
			return s_Names[layer];
		}
	}
}
