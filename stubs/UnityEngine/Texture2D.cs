// Stand-in for UnityEngine.Texture2D (Unity engine): a 2D image of a given size; there are no pixels to draw.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		internal Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}
}
