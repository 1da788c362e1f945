/*
 * Base scene entry: LoadScene loads the Unity scene whose build index equals the SCENE_ID value.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ire
{
	public class Scene
	{
		public virtual void LoadScene()
		{
			SceneManager.LoadScene((int)scene);
		}
		public virtual void EndScene()
		{
		}
		public void Initialize(SCENE_ID scene)
		{
			this.scene = scene;
		}
		public SCENE_ID scene;
		public SCENE_ID additive;
		public string scene_name;
	}
}
