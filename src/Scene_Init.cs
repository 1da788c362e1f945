/*
 * Plain Scene subclass that SceneMgr builds by its class name.
 */
namespace Ire
{
	public class Scene_Init : Scene { }
}
