// Stand-in for UnityEngine.TouchScreenKeyboard (Unity engine): there is no on-screen keyboard here; an opened one is cancelled at once.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0,
	}

	public class TouchScreenKeyboard
	{
		public string text;
		public bool done;
		public bool wasCanceled;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
		{
			TouchScreenKeyboard keyboard = new TouchScreenKeyboard();
			keyboard.text = text;
			keyboard.wasCanceled = true;
			return keyboard;
		}
	}
}
