// Stand-in for UnityEngine.Touch (Unity engine): one finger on the screen, as Input reports it.
namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}
}
