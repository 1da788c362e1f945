// Stand-in for UnityEngine.Input (Unity engine): no keyboard, mouse, joystick or touch screen here, so nothing is ever pressed.
namespace UnityEngine
{
	public static class Input
	{
		static readonly Touch[] s_NoTouches = new Touch[0];

		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }

		public static Touch[] touches { get { return (Touch[])s_NoTouches.Clone(); } }
		public static int touchCount { get { return s_NoTouches.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_NoTouches.Length) throw new UnityException("Index out of bounds.");
			return s_NoTouches[index];
		}

		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

		public static string[] GetJoystickNames() { return new string[0]; }
	}
}
