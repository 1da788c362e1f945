namespace Ire
{
	/// <summary>
	/// Scene subclass with no added behavior, found by SceneMgr through its name.
	/// </summary>
	public class Scene_Update : Scene { }
}
