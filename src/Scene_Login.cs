/*
 * Plain Scene subclass built by SceneMgr by name; Scene_DevLogin extends it.
 */
namespace Ire
{
	public class Scene_Login : Scene
	{
	}
}
