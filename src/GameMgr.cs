/*
 * Runs one quest scene and serves as the base for each quest type. Awake applies graphics options,
 * prepares pools and cut scenes, then calls CreateQuest, which runs the subclass InitQuest and
 * hands collected Mecanim event data to MecanimEventManager. Start fades in, and when the fade
 * finishes OnStartPlay switches to Play and, for initialized sessions, starts the subclass
 * CheckTime coroutine. Players, enemies and key mothers register into lists; when the last key
 * mother is gone the state moves to WaitEnd, and KeyMotherEnd can start SuccessQuest. The static
 * game_data is shared across instances and is read in Awake whenever GameCore is initialized, so
 * it must be set first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
	public abstract class GameMgr : Photon.MonoBehaviour
	{
#region // Editor Serialize Setting \\
		public PlayerSpawner playerSpawner;

		public Transform explosivePrefab;
		protected Explosive explosive;

		/// <summary>
		/// Serializable so the inspector can edit it; every colour defaults to white.
		/// </summary>
		[Serializable()]
		public class SkinMaterial
		{
			public Color32 mainColor = Color.white;
			public Color32 specularColor = Color.white;
			public Color32 reflectionColor = Color.white;
			public float shininess = 0.2f;
			public float intensity = 1f;
		}
		public SkinMaterial playerMaterial;
		public SkinMaterial monsterMaterial;

		public WellFired.USSequencer[] cutScenes;

		public bool showAction = false;
#endregion \\ Editor Serialize Setting //



		#region // Quest Datas \\
		/// <summary>
		/// Static, so it outlives this component and is shared by every GameMgr. It stays null
		/// until QuestData is assigned, which is why several methods return early on null.
		/// </summary>
		public static InGameData game_data;

		public static BMNet.ResponseBase response;
		public ItemSet set;

		public int QuestLevel
		{
			get { return game_data.QuestLevel; }
		}
		protected bool auto_play;

		public Explosive Explosive
		{
			get { return explosive; }
		}

		/// <summary>
		/// Write-only; each assignment wraps the quest in a new InGameData and replaces the
		/// previous one.
		/// </summary>
		public static SDataQuest QuestData
		{
			set
			{
				game_data = new InGameData(value);
			}
		}

		public bool Auto_Play
		{
			get { return auto_play; }
			set { auto_play = value; }
		}

		protected int recovery;
		protected int revive;
		protected float elapsed_time;
		protected float play_time;
		protected float limit_time;

		public int Recovery
		{
			get { return recovery; }
			set { recovery = value; }
		}

		public int Revive
		{
			get { return revive; }
			set { revive = value; }
		}

		public float PlayTime
		{
			get { return play_time; }
		}

		protected List<BMNet.OtherCharacterData> companions = new List<BMNet.OtherCharacterData>();
		protected List<BMNet.OtherCharacterData> corrupts = new List<BMNet.OtherCharacterData>();

		public List<BMNet.OtherCharacterData> Companions
		{
			get { return companions; }
		}

		public List<BMNet.OtherCharacterData> Corrupts
		{
			get { return corrupts; }
		}

		/// <summary>
		/// Builds a new list on every read, companions first and then corrupts, so adding to or
		/// removing from the result leaves both source lists unchanged.
		/// </summary>
		public List<BMNet.OtherCharacterData> Comrades
		{
			get
			{
				List<BMNet.OtherCharacterData> comrades = new List<BMNet.OtherCharacterData>();
				comrades.AddRange(companions);
				comrades.AddRange(corrupts);
				return comrades;
			}
		}

		protected GameProcess curProcess = GameProcess.None;
		public GameProcess CurProcess
		{
			get { return curProcess; }
			set { curProcess = value; }
		}

		/// <summary>
		/// True unless the state is Play, the player is alive and no cut scene is running. For
		/// example, a Pause state or any active cut scene makes it true.
		/// </summary>
		public bool IsSuspend
		{
			get
			{
				if (curProcess != GameProcess.Play) return true;
				if (playerDie) return true;
				if (curCutScene != null) return true;
				return false;
			}
		}

		protected bool playerDie = false;
		protected WellFired.USSequencer curCutScene = null;
		protected QuestRecorder recorder;
		public QuestRecorder Recorder
		{
			get { return recorder; }
		}

		protected PlayerController localPlayer;
		public PlayerController LocalPlayer
		{
			get { return localPlayer; }
		}

		protected List<MoveController> players = new List<MoveController>();
		public List<MoveController> Players
		{
			get { return players; }
		}

		protected List<MonsterController> enemies = new List<MonsterController>();
		public List<MonsterController> Enemies
		{
			get { return enemies; }
		}

		/// <summary>
		/// Holds the key mothers still alive. Resume uses its count to choose between WaitEnd and
		/// Play.
		/// </summary>
		List<Mother> key_mothers = new List<Mother>();
		public List<Mother> Key_Mothers
		{
			get { return key_mothers; }
		}

		/// <summary>
		/// Callback for the running cut scene; OnEndCutScene invokes it once and then clears it.
		/// </summary>
		System.Action endCutsceneReceiver;

		protected int wait_endtime = 5;

		/// <summary>
		/// Counts the registered Red-team enemies. RegisterEnemy and RemoveEnemy keep it in step
		/// with the enemies list, and GetTeamNum reports it.
		/// </summary>
		int redTeamNum = 0;

		/// <summary>
		/// Filled once in Awake, so objects tagged "Navigation" later are not included.
		/// </summary>
		protected List<GameObject> worldColliders;

		/// <summary>
		/// Collects data through AddMecanimEventData until CreateQuest passes it on, after which
		/// the list is emptied.
		/// </summary>
		protected List<MecanimEventData> eventDataSources = new List<MecanimEventData>();

		protected InGameTutorial curTutorial;

		#region // Music \\
		/// <summary>
		/// defaultBGM starts in Start; OnEndQuest plays successBGM or failBGM depending on the
		/// outcome.
		/// </summary>
		public BGM_Priority defaultBGM = new BGM_Priority("BGM_Map_01", 0);

		public BGM_Priority successBGM = new BGM_Priority("BGM_Ending_01", 1200);
		public BGM_Priority failBGM = new BGM_Priority("BGM_Ending_01", 1200);

		protected BGMMgr bgmMgr = new BGMMgr();
		#endregion //


		public float playerIntensity_NoLight = 1f;
		public float monsterIntensity_NoLight = 1f;
		public float hpBlinkIntensity = 10f;
		#endregion // Quest Datas //

		/// <summary>
		/// Hooks each quest type supplies: setup, the timer coroutine, the success sequence,
		/// handling after the player's death, and failure.
		/// </summary>
		protected abstract void InitQuest();
		protected abstract IEnumerator CheckTime();
		protected abstract IEnumerator SuccessQuest();
		protected abstract void OnEndPlayerDie();
		public abstract void FailQuest();


		/// <summary>
		/// Falls back to the first PlayerSpawner found in the scene when none is assigned.
		/// </summary>
		void OnEnable()
		{
			if (playerSpawner == null)
			{
				playerSpawner = FindObjectOfType<PlayerSpawner>();
			}
		}


#region // Init Quest \\
		protected virtual void Awake()
		{
			Exploder.Singleton<Exploder.Core>.isQuitting = false;

			// Cached for IgnoreWorldCollision.
			worldColliders = new List<GameObject>(GameObject.FindGameObjectsWithTag("Navigation"));

			recorder = new QuestRecorder(this);
			PlayerHUD.Instance.GM = this;

			Application.targetFrameRate = 60;

			// Resources are unloaded before the pools are initialized, so the pools start from a
			// clean resource state.
			ResourcesMgr.UnLoadAll();
			Pools.Initialize();
			if (explosivePrefab != null)
			{
				Transform instance = Instantiate(explosivePrefab) as Transform;
				if (instance != null)
				{
					explosive = instance.GetComponent<Explosive>();
				}
			}

			// Null entries are skipped. When bloom or fog is off, those effect components are
			// removed even from inactive children, and each cut scene stays inactive until
			// StartCutScene turns it on.
			foreach (var item in cutScenes)
			{
				if (item != null)
				{
					if (GameCore.UseBloom == false)
					{
						var effects = item.GetComponentsInChildren<FxPro>(true);
						foreach (var effect in effects)
						{
							Destroy(effect);
						}
					}
					if (GameCore.UseFog == false)
					{
						var effects = item.GetComponentsInChildren<DynamicFogAndMist.DynamicFog>(true);
						foreach (var effect in effects)
						{
							Destroy(effect);
						}
					}
					item.gameObject.SetActive(false);
				}
			}
			if (GameCore.UseLight == false)
			{
				var lights = FindObjectsOfType<Light>();
				foreach (var light in lights)
				{
					light.enabled = false;
				}
			}
			if (GameCore.UseShadow == false)
			{
				var obj = FindObjectOfType<Sunshine>();
				if (obj != null)
				{
					Destroy(obj.gameObject);
				}
			}
			// Only the High level gets a particle raycast budget of 32; every other level gets 0.
			switch (GameCore.Graphics_Level)
			{
				case GameCore.GraphicsLevel.High:
					QualitySettings.particleRaycastBudget = 32;
					break;
				default:
					QualitySettings.particleRaycastBudget = 0;
					break;
			}
			// Uses game_data without a null check, so it must already be set when GameCore is
			// initialized.
			if (GameCore.IsInitialized)
			{
				StartCoroutine(LoadAdditiveGameData());

				var achievementMgr = Player.Instance.AchievementMgr;
				if (achievementMgr != null)
				{
					achievementMgr.InitQuest(game_data.QuestType, game_data.Index, game_data.QuestLevel);
				}
			}
			// Runs before the state becomes WaitStart, so InitQuest still sees the earlier state.
			CreateQuest();

			curProcess = GameProcess.WaitStart;
		}

		protected virtual IEnumerator LoadAdditiveGameData()
		{
			yield return null;
		}

		/// <summary>
		/// Auto play is switched on only when auto fight is enabled and eco is set. With auto fight
		/// enabled but no eco, the HUD shows auto play off; otherwise the control is hidden.
		/// </summary>
		protected virtual void CreateQuest()
		{
			auto_play = false;
			if (GameCore.IsInitialized && game_data.EnableAutoFight)
			{
				if (game_data.eco)
				{
					auto_play = true;
					PlayerHUD.Instance.AutoPlay(true, true);
				}
				else
				{
					PlayerHUD.Instance.AutoPlay(false, false);
				}
			}
			else
			{
				PlayerHUD.Instance.HideAutoPlay();
			}

			InitQuest();

			// Runs after InitQuest so that event data added during setup is included.
			MecanimEventManager.SetEventDataSource(eventDataSources.ToArray());
			eventDataSources.Clear();

		}

		protected virtual void Start()
		{
			StartQuest();

			Util.SetVolume();

			PlayBGM(this, defaultBGM.audio_id, defaultBGM.priority);
		}

		protected virtual void StartQuest()
		{
			// The screen starts fully opaque, and OnStartPlay runs when the 1.5-second fade-in
			// finishes.
			PlayerHUD.Instance.fade.Opacity = 1f;
			StartCoroutine(PlayerHUD.Instance.FadeIn(0f, 1.5f, Color.black, OnStartPlay));

			// Start and weapon reports go to the server only when quest data exists.
			if (game_data != null)
			{
				GameCore.Send_StartQuest();
				GameCore.Send_UseWeapon();
			}
		}

		/// <summary>
		/// Duplicate entries are ignored.
		/// </summary>
		public void AddMecanimEventData(MecanimEventData event_data)
		{
			if (eventDataSources.Contains(event_data) == false)
			{
				eventDataSources.Add(event_data);
			}
		}

		/// <summary>
		/// Called at the end of the opening fade. Wave quests skip the title display.
		/// </summary>
		protected virtual void OnStartPlay()
		{
			curProcess = GameProcess.Play;

			if (GameCore.IsInitialized)
			{
				StartCoroutine(CheckTime());
			}
			GrayscaleEffect effect = Camera.main.GetComponent<GrayscaleEffect>();
			if (effect != null) effect.StartFade();

			var achievementMgr = Player.Instance.AchievementMgr;
			if (achievementMgr != null)
			{
				achievementMgr.OnStartPlay();
			}

			if (game_data != null)
			{
				if (game_data.QuestType != BMNet.QuestType.Wave) StartCoroutine(PlayerHUD.Instance.PlayTitle());
			}
		}

#endregion // Init Quest //

		#region // Spawn \\
		/// <summary>
		/// Returns null when no spawner is assigned, the spawn fails, or the spawned object has no
		/// PlayerController. A successful spawn is also registered in players.
		/// </summary>
		public PlayerController SpawnPlayer(int uid)
		{
			if (playerSpawner != null)
			{
				GameObject instance = playerSpawner.Spawn();
				if (instance != null)
				{
					PlayerController cs = instance.GetComponent<PlayerController>();
					if (cs != null)
					{
						RegisterPlayer(cs);
						return cs;
					}
				}
			}
			return null;
		}
		#endregion // Spawn //


		#region // Destroy \\
		/// <summary>
		/// Destroys the Exploder pool and core objects immediately, ends the player's game, and
		/// clears the shared data managers and pools so the next scene starts empty.
		/// </summary>
		protected virtual void OnDestroy()
		{
			explosivePrefab = null;

			if (Exploder.FragmentPool.Instance != null)
			{
				DestroyImmediate(Exploder.FragmentPool.Instance.gameObject);
			}
			if (Exploder.Singleton<Exploder.Core>.Instance != null)
			{
				DestroyImmediate(Exploder.Singleton<Exploder.Core>.Instance.gameObject);
			}

			var player = Player.Instance;
			if (player != null)
			{
				player.EndGame();
			}

			SystemDataMgr.Instance.MonsterAffectMgr.Clear();
			SystemDataMgr.Instance.MonsterActionMgr.Clear();
			SystemDataMgr.Instance.PlayerAffectMgr.Clear();
			SystemDataMgr.Instance.PlayerActionMgr.Clear();
			SystemDataMgr.Instance.PlayerSkillMgr.Clear();
			eventDataSources.Clear();
			DropItem.ClearPool();
			SingletonObject<ObjectFactory>.Instance.Destroy();

			Pools.Destroy();
			MecanimEventManager.OnLevelLoaded();
		}
		#endregion // Destroy //


		#region // Quest Process \\
		/// <summary>
		/// Works only from None or Play and only when no cut scene is running. A time scale of 0
		/// freezes the game, and every VirtualInput is cleared so held input does not carry over.
		/// </summary>
		public void Pause()
		{
			if (curProcess != GameProcess.None && curProcess != GameProcess.Play) return;
			if (curCutScene == null)
			{
				Time.timeScale = 0f;
				curProcess = GameProcess.Pause;

				var inputs = FindObjectsOfType<VirtualInput>();
				foreach (var input in inputs)
				{
					input.Clear();
				}
			}
		}

		/// <summary>
		/// Does not check the current state. It returns to Play while key mothers remain; with an
		/// empty list it sets WaitEnd, which also applies when none were ever registered.
		/// </summary>
		public void Resume()
		{
			if (curCutScene == null)
			{
				Time.timeScale = 1f;

				if (key_mothers.Count == 0)
				{
					curProcess = GameProcess.WaitEnd;
				}
				else
				{
					curProcess = GameProcess.Play;
				}
			}
		}
		#endregion // Quest Process //


		/// <summary>
		/// Enemies that arrive in WaitEnd or End are despawned at once instead of being tracked.
		/// Duplicates are ignored, so redTeamNum counts each enemy once.
		/// </summary>
		public void RegisterEnemy(MonsterController enemy)
		{
			if (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.End)
			{
				enemy.OnDespawned();
				return;
			}

			if (enemies.Contains(enemy) == false)
			{
				enemies.Add(enemy);
				if (enemy.TeamType == TeamType.Red) redTeamNum++;
			}
		}

		public void RemoveEnemy(MonsterController enemy)
		{
			if (enemies.Contains(enemy) == true)
			{
				enemies.Remove(enemy);
				if (enemy.TeamType == TeamType.Red) redTeamNum--;
			}
		}

		public void RegisterPlayer(MoveController player)
		{
			if (players.Contains(player) == false)
			{
				players.Add(player);
			}
		}

		public void RemovePlayer(MoveController player)
		{
			if (players.Contains(player) == true)
			{
				players.Remove(player);
			}
		}


		/// <summary>
		/// Set to the list size at each registration and decremented by KeyMotherEnd.
		/// </summary>
		int keyMotherAmount = 0;
		public void RegisterKeyMother(Mother mother)
		{
			if (key_mothers.Contains(mother) == false)
			{
				key_mothers.Add(mother);
				keyMotherAmount = key_mothers.Count;
			}
		}

		/// <summary>
		/// Removing the last mother sets WaitEnd. The loop leaves mother_has true only when no
		/// remaining mother shares the dead mother's tribe, and then every enemy of that tribe gets
		/// OnPlayerSuccess. Example: mothers A and B of tribe 1 and C of tribe 2; C dies and
		/// tribe-2 enemies are notified, but A dying notifies no one because B remains.
		/// </summary>
		public virtual void KeyMotherDie(Mother mother)
		{
			if (key_mothers.Contains(mother) == true)
			{
				key_mothers.Remove(mother);

				if (key_mothers.Count == 0)
				{
					curProcess = GameProcess.WaitEnd;
				}

				bool mother_has = true;
				int mother_num = key_mothers.Count;
				for (int i = 0; i < mother_num; ++i)
				{
					Mother m = key_mothers[i];
					if (m.Tribe == mother.Tribe)
					{
						mother_has = false;
					}
				}
				if (mother_has == true)
				{
					int monster_num = enemies.Count;
					for (int i = 0; i < monster_num; ++i)
					{
						MonsterController mc = enemies[i];
						if (mother.Tribe == mc.Tribe)
						{
							mc.OnPlayerSuccess();
						}
					}
				}
			}
		}

		/// <summary>
		/// Each call decrements keyMotherAmount until the list is empty and the amount is 1.
		/// Example: three mothers register (amount 3) and all die; the calls go 3→2, 2→1, and the
		/// third call triggers OnKeyMotherEnd.
		/// </summary>
		public void KeyMotherEnd()
		{
			if (IsLastKeyMother)
			{
				if (GameCore.IsInitialized)
				{
					OnKeyMotherEnd();
				}
			}
			else
			{
				keyMotherAmount--;
			}
		}

		private bool IsLastKeyMother
		{
			get { return key_mothers.Count == 0 && keyMotherAmount == 1; }
		}

		/// <summary>
		/// The End check keeps SuccessQuest from starting after the quest has finished.
		/// </summary>
		protected virtual void OnKeyMotherEnd()
		{
			if (GameCore.IsInitialized)
			{
				if (curProcess != GameProcess.End)
				{
					curProcess = GameProcess.WaitEnd;
					StartCoroutine(SuccessQuest());
				}
			}
		}

		public void OnNPCDie()
		{
			FailQuest();
		}

		/// <summary>
		/// Reports play_time only on success, reports the auto-play flag on every outcome, and sets
		/// End last.
		/// </summary>
		protected void OnEndQuest(bool success)
		{
			if (success)
			{
				PlayBGM(this, successBGM.audio_id, successBGM.priority);
			}
			else
			{
				PlayBGM(this, failBGM.audio_id, failBGM.priority);
			}

			if (success)
			{
				GameCore.Send_SuccessQuest(play_time);
			}
			else
			{
				GameCore.Send_FailQuest();
			}
			GameCore.Send_UseAutoPlay(auto_play);

			curProcess = GameProcess.End;
		}

		/// <summary>
		/// Accesses update_datas.Count, so the list must be non-null. Achievements are updated only
		/// when it has entries, and every registered player is notified.
		/// </summary>
		protected virtual void OnSuccess(List<BMNet.MyAchievementData> update_datas)
		{
			if (update_datas.Count > 0)
			{
				var achievementMgr = Player.Instance.AchievementMgr;
				if (achievementMgr != null)
				{
					achievementMgr.UpdateAchievements(update_datas);
				}
			}

			int player_num = players.Count;
			for (int i = 0; i < player_num; ++i)
			{
				MoveController mc = players[i];
				mc.OnPlayerSuccess();
			}
		}

		/// <summary>
		/// update_datas is not read. Every player and every enemy receives OnPlayerFail.
		/// </summary>
		protected void OnFail(List<BMNet.MyAchievementData> update_datas)
		{
			int player_num = players.Count;
			for (int i = 0; i < player_num; ++i)
			{
				MoveController mc = players[i];
				mc.OnPlayerFail();
			}

			int monster_num = enemies.Count;
			for (int i = 0; i < monster_num; ++i)
			{
				MonsterController mc = enemies[i];
				mc.OnPlayerFail();
			}
		}

		/// <summary>
		/// Clears the per-quest action and affect data, the achievement quest state, and the
		/// recorder.
		/// </summary>
		public virtual void ExitQuest(bool is_ok = false)
		{
			SystemDataMgr.Instance.PlayerActionMgr.Clear();
			SystemDataMgr.Instance.PlayerAffectMgr.Clear();
			SystemDataMgr.Instance.MonsterActionMgr.Clear();
			SystemDataMgr.Instance.MonsterAffectMgr.Clear();

			var achievementMgr = Player.Instance.AchievementMgr;
			if (achievementMgr != null)
			{
				achievementMgr.ClearQuest();
			}

			recorder.Clear();
		}

		/// <summary>
		/// Returns early without quest data and for Arena and Raid quests; otherwise it starts the
		/// black death fade.
		/// </summary>
		public void StartPlayerDie()
		{
			if (game_data == null) return;
			if (game_data.QuestType == BMNet.QuestType.Arena
				|| game_data.QuestType == BMNet.QuestType.Raid)
			{
				return;
			}
			StartCoroutine(PlayerHUD.Instance.FadeOut(4f, 0.8f, Color.black, null));
		}

		/// <summary>
		/// Acts only during Play, and only once because it sets playerDie, which also makes
		/// IsSuspend true. Initialized sessions hand off to the subclass; otherwise a revive popup
		/// shows the recorder's drops and passes the answer to RevivePlayer.
		/// </summary>
		public virtual void EndPlayerDie()
		{
			if (CurProcess != GameProcess.Play) return;
			playerDie = true;

			PlayerHUD.Instance.ClearToast();

			if (recorder != null)
			{ 
				recorder.OnEndPlayerDie();
			}

			if (GameCore.IsInitialized)
			{
				OnEndPlayerDie();
			}
			else
			{
				Popup popup = PopupMgr.AddPopup(PopupType.REVIVE, RevivePlayer);
				popup.SetData<List<BMNet.ItemData>>(recorder.DropItems);
			}
		}

		public void OnRevive()
		{
			PlayerHUD.Instance.RefreshPotionCount();
			StartCoroutine(PlayerHUD.Instance.FadeIn(0f, 1.5f, Color.black, null));
		}

		/// <summary>
		/// A refusal fails the quest. An accepted revive respawns the player through the spawner
		/// without registering it here. For the listed quest types it warns when the revive limit
		/// is reached and restarts CheckTime from zero elapsed time.
		/// </summary>
		protected virtual void RevivePlayer(bool is_revive)
		{
			if (is_revive)
			{
				playerDie = false;
				if (playerSpawner != null)
				{
					playerSpawner.Spawn();
				}
				recorder.OnPlayerRevive();

				if (GameCore.IsInitialized)
				{
					switch (game_data.QuestType)
					{
						case BMNet.QuestType.Tutorial_Beginning:
						case BMNet.QuestType.Area:
						case BMNet.QuestType.Invitation:
						case BMNet.QuestType.Item_Drop:
						case BMNet.QuestType.Kill_Count:
						case BMNet.QuestType.Tutorial_Action:
							{
								if (recorder.ReviveCount >= game_data.ReviveLimit)
								{
									PlayerHUD.Instance.AddEventToast(Util.LocalizedContentsString("NEVERREVIVE"));
								}
								elapsed_time = 0f;
								StartCoroutine(CheckTime());
							}
							break;
					}
				}
				PlayerHUD.Instance.ResetAllCooltime();
			}
			else
			{
				FailQuest();
			}
		}
#region // Event Bind \\
		public void PlayBGM(UnityEngine.Object actor, string audio_id, int priority)
		{
			if (bgmMgr != null)
			{
				bgmMgr.PlayBGM(actor, audio_id, priority);
			}
		}

		public void StopBGM(UnityEngine.Object actor, string audio_id)
		{
			if (bgmMgr != null)
			{
				bgmMgr.StopBGM(actor, audio_id);
			}
		}

		/// <summary>
		/// Entries with item index 0 are skipped. Items whose MaxCount is above 1 get their count
		/// appended to the name. The recorder still receives the whole array.
		/// </summary>
		public void PickUp(BMNet.ItemData[] drop_item)
		{
			string count_fmt = Util.LocalizedContentsString("COUNT");
			string pickup_fmt = Util.LocalizedContentsString("ITEMPICKUP");
			for (int i = 0, count = drop_item.Length; i < count; ++i)
			{
				BMNet.ItemData di = drop_item[i];
				if (di.item_index != 0)
				{
					SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(di.item_index, false);
					string item_name = string.Format(Util.ColorMarkup(Util.GetItemGradeColor(data.Grade)), Util.LocalizedNameString(data.Localize));
					if (data.MaxCount > 1)
					{
						PlayerHUD.Instance.AddToast(string.Format(pickup_fmt, string.Format(Util.ColorMarkup(Util.GetItemGradeColor(data.Grade)), Util.AppendString(item_name, string.Format(count_fmt, di.item_count)))));
					}
					else
					{
						PlayerHUD.Instance.AddToast(string.Format(pickup_fmt, string.Format(Util.ColorMarkup(Util.GetItemGradeColor(data.Grade)), item_name)));
					}
				}
			}
			if (localPlayer != null)
			{
				localPlayer.OnPickupItem();
			}
			recorder.PickupDropItems(drop_item);
		}

		/// <summary>
		/// Linear search by character_sn; companions are checked before corrupts, and null means no
		/// match.
		/// </summary>
		public BMNet.OtherCharacterData GetComradeData(long sn)
		{
			int count = Comrades.Count;
			for (int i = 0; i < count; ++i)
			{
				BMNet.OtherCharacterData data = Comrades[i];
				if (data.character_sn == sn) return data;
			}
			return null;
		}

		/// <summary>
		/// Blue returns the number of registered players, Red returns redTeamNum, and any other
		/// team returns 0.
		/// </summary>
		public int GetTeamNum(TeamType type)
		{
			int num = 0;
			switch (type)
			{
				case TeamType.Blue:
					num = players.Count;
					break;
				case TeamType.Red:
					num = redTeamNum;
					break;
			}
			return num;
		}

		public virtual void OnMonsterCreateAction(MoveController from, SDataAction action_data)
		{
		}

		public virtual void OnSetCommand(ref Vector3 move_input, ref Command cmd)
		{
		}

		public virtual void OnTutorialTriggerEnter()
		{

		}

		public virtual void OnShowBreakablePart(MoveController from, Picker picker)
		{
		}

		public virtual void OnPart_Hold()
		{
		}

		/// <summary>
		/// When a comrade causes the groggy state and the player's Fatality achievements add up to
		/// 0, the HUD shows a tutorial toast. Wave quests and missing quest data are skipped.
		/// </summary>
		public virtual void OnGroggy(MoveController from)
		{
			if (game_data == null) return;
			if (game_data.QuestType == BMNet.QuestType.Wave) return;
			if (from is ComradeController)
			{
				int count = 0;
				var achievementMgr = Player.Instance.AchievementMgr;
				if (achievementMgr != null)
				{
					var list = achievementMgr.GetAllAchievements(BMNet.AchievementSubject.Fatality);
					int list_count=list.Count;
					for (int i = 0; i < list_count; i++)
					{
						count += list[i].GetCurCount();
					}
					if (count == 0)
					{
						PlayerHUD.Instance.AddEventToast(Util.LocalizedContentsString("TutorialFatality"));
					}
				}
			}
		}

		/// <summary>
		/// The base version always returns 0; subclasses override it.
		/// </summary>
		public virtual int TryGuard()
		{
			return 0;
		}

		public virtual void OnBossDie()
		{
		}
		public virtual void OnBossEnd()
		{
		}

		/// <summary>
		/// Returns false when a cut scene is already playing, the index is past the end of the
		/// array, or the entry is null. localPlayer must be set. The sequence is rewound to 0
		/// before playing, and OnEndCutScene is hooked as its finish callback.
		/// </summary>
		public virtual bool StartCutScene(int index, Action receiver)
		{
			if (curCutScene != null)
			{
				return false;
			}
			if (index >= cutScenes.Length)
			{
				return false;
			}
			WellFired.USSequencer seq = cutScenes[index];
			if (seq != null)
			{
				localPlayer.OnStartCutScene();

				endCutsceneReceiver = receiver;
				seq.gameObject.SetActive(true);
				seq.PlaybackFinished = OnEndCutScene;
				seq.ResetCachedData();
				seq.SetPlaybackTime(0f);
				seq.Play();

				curCutScene = seq;
				return true;
			}
			return false;
		}
		/// <summary>
		/// The null check ignores repeated finish callbacks. The HUD fades back in over 2 seconds,
		/// and the receiver runs once before being cleared.
		/// </summary>
		protected void OnEndCutScene(WellFired.USSequencer cut_scene)
		{
			if (curCutScene == null) return;

			curCutScene.gameObject.SetActive(false);
			curCutScene = null;
			localPlayer.OnEndCutScene();
			StartCoroutine(PlayerHUD.Instance.FadeIn(0f, 2f, Color.black, null));
			if (endCutsceneReceiver != null)
			{
				endCutsceneReceiver();
				endCutsceneReceiver = null;
			}
		}

		/// <summary>
		/// Turns collision ignoring on or off between the given collider and the collider of each
		/// cached Navigation object, skipping destroyed objects and those without a collider.
		/// </summary>
		public void IgnoreWorldCollision(Collider collider1, bool ignore)
		{
			if (worldColliders == null) return;

			int count = worldColliders.Count;
			for (int j = 0; j < count; ++j)
			{
				GameObject go = worldColliders[j];
				if (go != null)
				{
					Collider collider2 = go.GetComponent<Collider>();
					if (collider2 != null)
					{
						Physics.IgnoreCollision(collider1, collider2, ignore);
					}
				}
			}
		}
#endregion // Event Bind //

		protected virtual void Update()
		{
		}

		/// <summary>
		/// Flow: None, then WaitStart in Awake, Play in OnStartPlay, Pause and back through Pause
		/// and Resume, WaitEnd once key mothers are gone or success starts, and End in OnEndQuest.
		/// </summary>
		public enum GameProcess
		{
			None = 0,
			WaitStart,
			Play,
			Pause,
			WaitEnd,
			End,
		}
		protected enum InGameTutorial
		{
			None = 0,
			Ready,
			Howto_BackAttack,
			Howto_Summon,
			Howto_Ballista,
			Howto_PartBreak,
			End,
		}
	}
}
