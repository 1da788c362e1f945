using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

namespace Ire
{
	/// <summary>
	/// 로딩 씬(Scene_Loading): 앞 씬의 리소스를 놓고, SceneMgr 가 정해 둔 다음 씬을 불러온다.
	/// </summary>
	public class LoadingGUI : MonoBehaviour
	{
		void Awake()
		{
			PopupMgr.Reset();
			ResourcesMgr.UnLoadAll();
		}

		IEnumerator Start()
		{
			// 로딩 화면을 한 번 그린다.
			yield return null;

			var loading = SceneMgr.Instance.CurScene;
			string scene_name = loading.scene_name;

			// 다음 씬(캠프, 길드, 전투)으로 넘긴다.
			SceneMgr.Instance.EndLoadingScene();

			if (string.IsNullOrEmpty(scene_name))
			{
				SceneMgr.Instance.CurScene.LoadScene();
			}
			else
			{
				// 전투 씬은 이름으로 불러온다.
				SceneManager.LoadScene(scene_name);
			}
		}
	}
}
