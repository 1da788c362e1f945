// Stand-in for UnityEngine.Mesh (Unity engine): vertices and the box around them; nothing is drawn.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		public Bounds bounds { get; set; }

		public int vertexCount { get { return m_Vertices.Length; } }

		// Setting the vertices recomputes the bounds, as Unity does.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				if (m_Vertices.Length == 0)
				{
					bounds = new Bounds();
					return;
				}
				Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
				foreach (Vector3 v in m_Vertices)
				{
					lo = new Vector3(Mathf.Min(lo.x, v.x), Mathf.Min(lo.y, v.y), Mathf.Min(lo.z, v.z));
					hi = new Vector3(Mathf.Max(hi.x, v.x), Mathf.Max(hi.y, v.y), Mathf.Max(hi.z, v.z));
				}
				bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}
	}
}
