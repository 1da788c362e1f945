// Stand-in for UnityEngine.TouchScreenKeyboard (Unity engine): there is no on-screen keyboard here; an opened one takes the text a person typed for it beforehand (Typed), or is cancelled at once when none was.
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

		// The text the next keyboard opened takes (the host's "type keyboard TEXT"); null: the next one is cancelled.
		public static string Typed;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
		{
			TouchScreenKeyboard keyboard = new TouchScreenKeyboard();
			keyboard.text = Typed ?? text;
			keyboard.done = Typed != null;
			keyboard.wasCanceled = Typed == null;
			Typed = null;
			return keyboard;
		}
	}
}
