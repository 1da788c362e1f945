/*
 * Guild scene; SceneMgr can route loads of it through Scene_Loading.
 */
namespace Ire
{
	public class Scene_Guild : Scene { }
}
