// Stand-in for UnityEngine.KeyCode (Unity engine): keyboard, mouse and joystick buttons (the ones the scripts name).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Home = 278,
		F11 = 292,
		F12 = 293,
		Mouse0 = 323,
		Mouse1 = 324,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton4 = 334,
		JoystickButton8 = 338
	}
}
