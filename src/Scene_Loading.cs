/*
 * Loading scene; SceneMgr stores its target in additive and scene_name.
 */
namespace Ire
{
	public class Scene_Loading : Scene { }
}
