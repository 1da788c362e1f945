/*
 * Scene for SCENE_ID.Scene_Camp, which SceneMgr builds by name through reflection.
 */
namespace Ire
{
	public class Scene_Camp : Scene { }
}
