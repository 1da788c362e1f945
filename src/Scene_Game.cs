/*
 * Scene for game play, and SceneMgr's fallback when the start scene is unknown.
 */
namespace Ire
{
	public class Scene_Game : Scene { }
}
