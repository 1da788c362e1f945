/*
 * Scene subclass with no added behavior; SceneMgr builds it from its class name.
 */
namespace Ire
{
	public class Scene_CreateCharacter : Scene { }
}
