/*
 * Variant of Scene_Login with no added behavior, found by SceneMgr through its name.
 */
namespace Ire
{
	public class Scene_DevLogin : Scene_Login
	{
	}
}
