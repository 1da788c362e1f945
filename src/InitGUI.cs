using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 첫 씬(Scene_Init): 게임 설정을 읽고 권한을 받은 뒤 업데이트 씬으로 간다.
	/// </summary>
	public class InitGUI : MonoBehaviour
	{
		void Start()
		{
			// 설정, 언어, SNS 초기화 (세션이 끝나 돌아온 경우엔 이미 되어 있다)
			if (GameCore.IsInitialized == false)
			{
				GameCore core = FindObjectOfType<GameCore>();
				core.Init();
			}

			if (GameCore.IsAllPermissionsGranted())
			{
				OnPermission();
			}
			else
			{
				// 결과는 GameCore 가 받아서 모두 허락되면 OnPermission 을 부른다.
				GameCore.RequestPermission();
			}
		}

		/// <summary>
		/// 권한을 모두 받았다.
		/// </summary>
		public void OnPermission()
		{
			SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Update);
		}
	}
}
