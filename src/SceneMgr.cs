/*
 * Keeps one persistent SceneMgr and one Scene object per SCENE_ID, built by reflection from the
 * names in all_scenes. Requests for camp, guild or game can go through the loading scene, which
 * records the target in additive and scene_name. EndLoadingScene later makes that target current.
 * Repeated blood-memory game reloads are counted; after a random 30 to 50 of them, a MACRODETECT
 * popup is shown instead of loading, unless a buff of type 101 is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ire
{
	/// <summary>
	/// 씬 관련 모든 정보를 관리하는 클래스
	/// </summary>
	public sealed class SceneMgr : MonoBehaviour
	{
		// 인스턴스
		private static SceneMgr m_Instance = null;
		public static SceneMgr Instance { get { return m_Instance; } }

		public List<string> all_scenes = new List<string>();
		private Dictionary<SCENE_ID, Scene> scenes = new Dictionary<SCENE_ID, Scene>();
		private int repeatCount = 1;
		private int maxRepeat;

		private Scene curScene;
		public Scene CurScene { get { return curScene; } }

		/// <summary>
		/// A second instance destroys itself, so the first one survives scene loads. If the active
		/// scene's name maps to no Scene class, curScene falls back to Scene_Game.
		/// </summary>
		public void Awake()
		{
			if (m_Instance != null) {
				Destroy(gameObject);
				return;
			}
			m_Instance = this;
			DontDestroyOnLoad(gameObject);
			Initialize();
			var scene_name = Util.AppendString("Scene_", SceneManager.GetActiveScene().name);
			curScene = CreateSceneInstance(ParseSceneID(scene_name));
			if (curScene == null)
				curScene = new Scene_Game();
			maxRepeat = Random.Range(30,51);
		}

		/// <summary>
		/// Names not found in SCENE_ID map to Scene_None, and a duplicate ID makes Dictionary.Add
		/// throw. The list is emptied once the map is built.
		/// </summary>
		private void Initialize()
		{
			foreach (var scene in all_scenes) {
				var scene_id = ParseSceneID(scene);
				var instance = CreateSceneInstance(scene_id);
				instance.Initialize(scene_id);
				scenes.Add(scene_id, instance);
			}
			all_scenes.Clear();
		}

		/// <summary>
		/// Strips the directory and everything from the first dot: "Assets/Scenes/Scene_Camp.unity"
		/// gives "Scene_Camp".
		/// </summary>
		private void ExtractName(string path, out string name)
		{
			name = path;
			name = name.Remove(0, name.LastIndexOf('/') + 1);
			name = name.Remove(name.IndexOf('.'));
		}

		/// <summary>
		/// With use_load, camp and guild go through the loading scene with an empty scene name. A
		/// Scene_Game request returns here without loading; game loads go through the overload that
		/// takes a name.
		/// </summary>
		public void LoadScene(SCENE_ID scene, bool use_load = true)
		{
			PopupMgr.Clear();
			curScene.EndScene();
			if (use_load &&
			   (scene == SCENE_ID.Scene_Camp ||
			    scene == SCENE_ID.Scene_Guild)) {
				var loading = scenes[SCENE_ID.Scene_Loading];
				loading.additive = scene;
                loading.scene_name = string.Empty;
                curScene = loading;
			}
			else {
				if (scene == SCENE_ID.Scene_Game)
					return;
                curScene = scenes[scene];
			}
			curScene.LoadScene();
		}

		/// <summary>
		/// Handles Scene_Game only, always setting the loading scene's target and name first.
		/// </summary>
		public void LoadScene(SCENE_ID scene, string name)
		{
			PopupMgr.Clear();
			curScene.EndScene();
			if (scene == SCENE_ID.Scene_Game) {
				var loading = scenes[SCENE_ID.Scene_Loading];
				loading.additive = scene;
				loading.scene_name = name;
                // The counter applies only when the game scene is reloaded from a game scene
                // running a blood-memory quest.
                if (curScene.scene == SCENE_ID.Scene_Game
                    && GameMgr.game_data.QuestType == BMNet.QuestType.BloodMemory)
                {
					curScene = loading;
					bool is_macro = false;
					var buff_count = Player.Instance.Buff.Count;
					for (int i = 0; i < buff_count; ++i) {
						if (Player.Instance.Buff[i].type == 101 && Player.Instance.Buff[i].remain_sec > 0) {
							is_macro = true;
							break;
						}
					}
					if (is_macro == false) {
						// For example, with maxRepeat 30, repeatCount climbs from 1 to 30 over 29
						// loads. The next request resets the count, draws a new limit and shows
						// the popup instead of loading.
						if (repeatCount >= maxRepeat) {
							repeatCount = 1;
							maxRepeat = Random.Range(30, 51);
							PopupMgr.AddPopup(PopupType.MACRODETECT, OnDetectMacro);
							// curScene already holds the loading scene with its target set, so
							// OnDetectMacro can load it once confirmed.
							return;
						}
						else {
							++repeatCount;
							curScene.LoadScene();
						}
					}
					else {
						curScene.LoadScene();
					}
				}
				else {
					curScene = loading;
					curScene.LoadScene();
				}
			}
		}

		/// <summary>
		/// Makes the loading scene's target current, so additive must already have been set by a
		/// LoadScene call.
		/// </summary>
		public void EndLoadingScene()
		{
			PopupMgr.Reset();
			curScene.EndScene();
			curScene = scenes[curScene.additive];
		}

		// 문자열로 scene id를 파싱
		private SCENE_ID ParseSceneID(string scene_name)
		{
			if (System.Enum.IsDefined(typeof(SCENE_ID), scene_name))
				return (SCENE_ID)System.Enum.Parse(typeof(SCENE_ID), scene_name);
			else
				return SCENE_ID.Scene_None;
		}

		// 씬 인스턴스 생성
		private Scene CreateSceneInstance(SCENE_ID sceneID)
		{
			// The type name is the namespace plus the enum name, so only IDs with a matching Scene
			// subclass in Ire get an instance; all others give null.
			var type = System.Type.GetType("Ire." + sceneID.ToString());
			if (type != null)
				return (System.Activator.CreateInstance(type) as Scene);
			else
				return null;
		}

		private void OnDetectMacro(bool is_ok)
		{
			if (is_ok)
			{
				curScene.LoadScene();
			}
		}
	}
}
