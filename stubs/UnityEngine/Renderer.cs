// Stand-in for UnityEngine.Renderer (Unity engine): keeps its materials and switches; draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[0];
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public bool useLightProbes { get; set; }

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
				m_SharedMaterials[0] = value;
				m_Instanced = false;
			}
		}

		// This renderer's own copy of its first material, made on first use as Unity does.
		public Material material
		{
			get { return materials[0]; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		// This renderer's own copies of its materials (a blank one when it has none).
		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[] { null };
					for (int i = 0; i < m_SharedMaterials.Length; i++)
					{
						Material source = m_SharedMaterials[i];
						Material copy = source != null ? new Material(source) : new Material();
						copy.name = (source != null ? source.name : "Default-Material") + " (Instance)";
						m_SharedMaterials[i] = copy;
					}
					m_Instanced = true;
				}
				return (Material[])m_SharedMaterials.Clone();
			}
			set
			{
				m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				m_Instanced = true;
			}
		}
	}
}
