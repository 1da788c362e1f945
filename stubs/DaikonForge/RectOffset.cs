// Stand-in for UnityEngine.RectOffset (Unity engine), used by the GUI stand-in for its paddings: offsets from the four edges of a rectangle.
namespace UnityEngine
{
	[System.Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public int horizontal
		{
			get { return left + right; }
		}
	}
}
