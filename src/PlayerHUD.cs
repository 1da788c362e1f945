/*
 * Drives the player's in-game HUD: Update mirrors HP, stamina and stability into bars each frame,
 * while other methods show virtual buttons kept by name, queue toasts and achievement banners, run
 * fade and title coroutines, and track a random super-combo sequence the player must enter in
 * time. One instance is reached through a static accessor that searches the scene when empty and
 * is cleared by OnDestroy. Start resolves the weapon type, which later picks both the combo set
 * and the pause-menu combo tip. GM, SetPickerButton, SetSkillButton, SetCooltime and
 * SetVirtualControls must be called by other code before their features respond.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BMNet;

namespace Ire
{
	public class PlayerHUD : MonoBehaviour
	{
		#region drag & drop
		public GameObject hud;
		public GameObject mobile;
		public GameObject tablet;

		public dfSprite fade;

		public dfPanel titlePanel; //인트로에 보이는 퀘스트명 등등.
		/// <summary>
		/// While a sequence is pending, superCombo shows its commands and comboGauge is hidden;
		/// after it completes, EndCombo swaps them so the gauge shows progress toward the next
		/// sequence. ClearCombo hides both.
		/// </summary>
		public dfPanel superCombo;
		public dfScrollPanel comboPanel;
		public dfLabel comboStance;
		public dfProgressBar comboGauge;
		public dfTweenGroup comboTween;

		public dfPanel achievementPanel;
		public dfPanel dailyAchievementPanel;
		public dfPanel subAchievementPanel;

		public dfPanel menu; //메뉴(일시정지)

		public dfTextureSprite minimap;
		public dfPanel information; //동료들 hp
		public ToastController bossHPList; //보스 비교.
		public dfProgressBar hp; //hp
		public dfProgressBar st; //st
		public dfProgressBar stability;
		public dfSprite st_highlight; //st부족. highlight.
		public dfLabel damage; //뎀지
		public dfTweenGroup tween; //데미지. tween

		public dfFollowObject aim; //타게팅.
		public dfScrollPanel skills; //액티브 스킬.
		public dfPanel toasts; //토스트 뜨는곳.
		public ToastController toast; //토스트.
		public EventToastController event_toast; //이벤트.
		public EventToastController notice_toast; //노티스.
		public dfButton auto_play; //자동모드 되었을때 능동으로 off시키는 버튼.

		public Camera uiCamera;
		public ConversationControl conversation;

		//콤보.
		public dfLabel comboTip_Name; //타이틀.
		public dfPanel comboTip_Contents; //텍스트.

		//콤보 받음.
		public dfSprite[] combo_control;
		#endregion

		#region Particles

		/// <summary>
		/// Indexed in step with combo_control; InitCombo and EndCombo touch slots 0 to 4
		/// unconditionally, so both arrays need at least five entries.
		/// </summary>
		public ParticleSystem[] combo_particle;
		public Transform particle;
		private GameObject eco_particle;

		#endregion

		//수동.
		#region Var refer
		protected PlayerController player;

		/// <summary>
		/// Set through SetSkillButton; the four charge methods do nothing while it is null.
		/// </summary>
		private VirtualSkill skill_control;

		#region UI Control
		/// <summary>
		/// Assigned through SetPickerButton; VisiblePicker reads it directly, so it must be set
		/// before any picker asks to be shown.
		/// </summary>
		protected dfButton picker_button;
		#endregion

		protected GameObject toast_prefab;
		/// <summary>
		/// The picker that currently owns the button; only it can hide the button or receive
		/// OnTriggerHit, and another picker is refused while the button is visible.
		/// </summary>
		private Picker cur_picker;

		/// <summary>
		/// Per-command cooldown timers registered by SetCooltime; the first registration for a
		/// command is kept and later ones are ignored. Commands with no entry count as ready in
		/// CheckCooltime.
		/// </summary>
		private Dictionary<Command, Cooltime> cooltimes = new Dictionary<Command, Cooltime>();
		//자동모드
		protected enum AutoState
		{
			None,
			Enable,
			Disable
		}
		/// <summary>
		/// True while the stamina highlight is fading in; Update clears it once opacity reaches 1
		/// and then fades the sprite back out.
		/// </summary>
		private bool use_highlight;

		/// <summary>
		/// Virtual buttons keyed by names such as "Move" or "Attack1"; registering a key again
		/// keeps the newest control, and the show and hide helpers ignore unknown keys.
		/// </summary>
		private Dictionary<string, dfControl> virtual_control = new Dictionary<string, dfControl>();

		/// <summary>
		/// The achievement banner currently on screen; while it is non-null, new achievements wait
		/// in complete_achievements and are shown one at a time in arrival order as each fade ends.
		/// </summary>
		private Achievement complete_achievement;
		private Queue<Achievement> complete_achievements = new Queue<Achievement>();

		/// <summary>
		/// Holds -1 cast to ItemType until Start resolves the weapon; SetCombo uses it to load the
		/// combo set and Pause uses it to choose the combo tip text.
		/// </summary>
		protected BMNet.ItemType weapon_type = (BMNet.ItemType)(-1);

		/// <summary>
		/// Loaded once by SetCombo for the current weapon; combo is the sequence picked at random
		/// from it. While all_combo is null every combo method returns early.
		/// </summary>
		private List<SDataComboAttack> all_combo;
		private SDataComboAttack combo;

		/// <summary>
		/// isCombo becomes true once the first command has been entered as a dash; combo_queue
		/// holds the commands still to be entered, front first.
		/// </summary>
		private bool isCombo;
		private Queue<Command> combo_queue = new Queue<Command>();

		protected AutoState autoState;
		#endregion

		#region UI refer
		public BMNet.ItemType WeaponType
		{
			get { return weapon_type;}
		}

		protected static PlayerHUD m_Instance;
		/// <summary>
		/// When the cached instance is null, for example before Awake or after OnDestroy, this
		/// searches the scene; it returns null if no PlayerHUD exists.
		/// </summary>
		public static PlayerHUD Instance
		{
			get
			{
				if(m_Instance == null)
				{
					m_Instance = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;
				}
				return m_Instance;
			}
		}
		#endregion

		protected GameMgr gm;

		#region public var.
		/// <summary>
		/// Write-only; must be set before Start, the auto-play, menu and title code run, since they
		/// use gm directly.
		/// </summary>
		public GameMgr GM
		{
			set { gm = value; }
		}
		#endregion

		#region public method
		/// <summary>
		/// Empty here; subclasses supply the HP list, bone, potion and abnormal-state views, and
		/// callers such as UsePotion reach them through these overrides.
		/// </summary>
		public virtual void InitHP(MoveController controller){}
		public virtual void UpdateHP(MoveController controller, Affect_Damage affect = null, Ability ability = null){}
		public virtual void RemoveHP(MoveController controller){}
		public virtual void RefreshBoneCount(){}
		public virtual void RefreshPotionCount(){}
		public virtual void SetPortionLabel(dfLabel label){}
		public virtual void VisibleBoneIcon(int index){}
		public virtual void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal){}
		#endregion

		#region Unity Callback
		/// <summary>
		/// Covers the screen with a fully opaque, input-blocking fade sprite that stays until
		/// something lowers its opacity, such as FadeIn. VisibleHUD runs here so the
		/// device-specific control set is chosen before Start.
		/// </summary>
		void Awake()
		{
			//[S] 팝업 관리하는 매니져 초기화.
			PopupMgr.Reset();
			//[E]

			//[S] 페이드 처리.
			fade.IsVisible = true;
			fade.Opacity = 1f;
			fade.IsInteractive = true;
			//[E]

			VisibleHUD();
			m_Instance = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;
		}

		//처음 퀘스트를 하나 선택했을 때, 무기 정보를 가져오는 부분.
		protected virtual void Start()
		{
			// For a BloodMemory quest the weapon is the first WEAPONS item in the quest's item
			// group, and when that group has none Start returns here, leaving weapon_type at -1
			// and skipping the aim, toast, title and combo setup below. Otherwise, or outside an
			// initialized game, the player's equipped weapon is used.
			SDataItem equip = null;
			if(GameCore.IsInitialized && GameMgr.game_data != null)
			{
				if(GameMgr.game_data.QuestType == QuestType.BloodMemory)
				{
					var bm = SystemDataMgr.Instance.BmMgr.Find(GameMgr.game_data.Index); //a. index as ItemGroup.
					var equip_list = SystemDataMgr.Instance.ItemMgr.FindByGroup(bm.ItemGroup, ItemCategory.WEAPONS);
					if(equip_list != null && equip_list.Count > 0)
						equip = equip_list[0];
					else return;
				}
				else
				{
					InventoryData equip_weapon = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons); //플레이어가 장착한 무기.
					equip = SystemDataMgr.Instance.ItemMgr.Find(equip_weapon.item_index, false); //장비정보를 가져온다.
				}
			}
			else
			{
				InventoryData equip_weapon = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons); //플레이어가 장착한 무기.
				equip = SystemDataMgr.Instance.ItemMgr.Find(equip_weapon.item_index, false); //장비정보를 가져온다.
			}

			// SetCombo at the end of Start relies on this value to load the combo set.
			weapon_type = equip.Type; //무기의 [타입].

			// The aim follows objects in main-camera space; CancelAim and OnCancelCharge put the
			// target ring and charge steps into their hidden state.
			aim.mainCamera = Camera.main;
			CancelAim(); //타게팅 원형 이펙트.
			OnCancelCharge(); //스따미나... 안보임.

			toast_prefab = ResourcesMgr.LoadResource("UI/HUD/ToastText") as GameObject;

			// Polls server notices every 10 seconds for the lifetime of this component.
			if(GameCore.IsInitialized)
				StartCoroutine(VisibleNoticeToast());

			// Kept hidden here; PlayTitle, started by other code, fades it in and out.
			titlePanel.IsVisible = false;
			SetTitle(); //타이틀 값 설정.

			/*
			 * 카메라 줌인 줌아웃 설정 
			 * ?tag=ZOOMOUT <-- 이걸로 설정값 저장
			 */
			if(GameCore.IsInitialized)
			{
				// The stored zoom preference is applied only when one was saved; with no saved
				// value the camera keeps its current zoom.
				bool zoom_out = true;
				if(SaveDataMgr.LoadUserData("?tag=ZOOMOUT", out zoom_out))
				{
					if(zoom_out)
						gm.LocalPlayer.CameraMan.ZoomOutCamera();
					else
						gm.LocalPlayer.CameraMan.ZoomInCamera();
				}
			}
			// Picks the first sequence; the minimap stays hidden until PlayTitle applies the saved
			// setting.
			SetCombo(); //초기 콤보 값 설정.
			minimap.IsVisible = false;
		}
		/// <summary>
		/// Fills the intro panel's children by name: "Title" gets the quest name with the localized
		/// difficulty for gm.QuestLevel inserted as {0}, and "Goal" gets the text keyed by quest
		/// index and level joined with '_'. Other children are left as they are.
		/// </summary>
		protected virtual void SetTitle()
		{
			if(GameMgr.game_data == null)
				return;
			int count = titlePanel.Controls.Count;
			for(int i = 0; i < count; ++i)
			{
				dfControl control = titlePanel.Controls[i];
				switch(control.name)
				{
				case "Title":
				{
						dfLabel label = control as dfLabel;

						string format = Util.LocalizedNameString(GameMgr.game_data.Index.ToString());
						label.Text = string.Format(format, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", gm.QuestLevel))); //퀘스트 난이도 넣어준 부분.
					}
					break;
				case "Goal":
					{
						dfLabel label = control as dfLabel;
						label.Text = Util.LocalizedNameString(Util.AppendString(GameMgr.game_data.Index, '_', gm.QuestLevel)); //퀘스트에 대한 목표.
					}
					break;
				}
			}
		}
		#endregion

		#region auto
		//[S] 자동 모드
		public virtual void OnAutoPlay()
		{
			// In the Enable state each press flips gm.Auto_Play and adds or removes the eco
			// particle on the button.
			switch(autoState)
			{
			case AutoState.Enable:
				if(gm.Auto_Play)
				{
					StopAutoPlay();
				}
				else
				{
					StartAutoPlay();
				}
				break;
			case AutoState.Disable:
				AddToast(Util.LocalizedContentsString("AUTOCOMBATNEEDBUFF"));
				break;
			}
		}
		protected virtual void StartAutoPlay()
		{
			gm.Auto_Play = true;
			
			// The particle handle is kept so StopAutoPlay can destroy it and unload its resource.
			eco_particle = Util.PlayParticle("Particle/UI/UI_Active_Eco_01", auto_play.CachedTransform); //input 2.
		}
		
		protected virtual void StopAutoPlay()
		{
			gm.Auto_Play = false;

			// Destroys and unloads only a particle that was actually spawned.
			if(eco_particle != null)
			{
				Destroy(eco_particle);
				eco_particle = null;
				ResourcesMgr.UnLoadResource("Particle/UI/UI_Active_Eco_01");
			}
		}
		
		//[input 1] 초기 등장.
		//PlayerController에서 실행.
		public virtual void AutoPlay(bool enable, bool auto)
		{
			// enable decides whether the button may toggle auto-play later; auto only adds the
			// particle and does not set gm.Auto_Play.
			if(enable)
			{
				autoState = AutoState.Enable;
				if(auto)
				{
					eco_particle = Util.PlayParticle("Particle/UI/UI_Active_Eco_01", auto_play.CachedTransform); //input 2.
				}
			}
			else
			{
				autoState = AutoState.Disable;
			}
		}
		public virtual void HideAutoPlay()
		{
			auto_play.IsVisible = false;
		}
		#endregion
		/// <summary>
		/// Applies the saved minimap setting, writing false as the default when none exists, then
		/// fades the title panel in over about one second, holds it for five and fades it out.
		/// Every phase hides the panel and stops counting while the game is paused.
		/// </summary>
		public virtual IEnumerator PlayTitle()
		{
			bool minimap = false;
			if(GameCore.IsInitialized)
			{
				if(SaveDataMgr.LoadUserData("?tag=MINIMAP", out minimap))
				{
					if(minimap)
					{
						this.minimap.IsVisible = true;
					}
					else
					{
						this.minimap.IsVisible = false;
					}
				}
				else
				{
					this.minimap.IsVisible = false;
					SaveDataMgr.WriteUserData("?tag=MINIMAP", false);
					SaveDataMgr.SaveUserData();
				}
			}

			float opacity = 0f;
			titlePanel.Opacity = opacity;
			while(titlePanel.Opacity < 1f)
			{
				yield return new WaitForEndOfFrame();
				if(gm.CurProcess != GameMgr.GameProcess.Pause)
				{
					titlePanel.IsVisible = true;
					opacity += Time.deltaTime;
				}
				else
				{
					titlePanel.IsVisible = false;
				}
				
				titlePanel.Opacity = opacity;
			}
			
			float elapsed = 0f;
			while(elapsed < 5f)
			{
				yield return new WaitForEndOfFrame();
				if(gm.CurProcess != GameMgr.GameProcess.Pause)
				{
					titlePanel.IsVisible = true;
					elapsed += Time.deltaTime;
				}
				else
				{
					titlePanel.IsVisible = false;
				}
				
			}
			
			// Counts opacity down from where the fade-in stopped; the panel is hidden at the end.
			while(titlePanel.Opacity > 0f)
			{
				yield return new WaitForEndOfFrame();
				if(gm.CurProcess != GameMgr.GameProcess.Pause)
				{
					titlePanel.IsVisible = true;
					opacity -= Time.deltaTime;
				}
				else
				{
					titlePanel.IsVisible = false;
				}
				titlePanel.Opacity = opacity;
			}
			titlePanel.IsVisible = false;


		}
		/// <summary>
		/// Clearing the static cache makes Instance search again for a HUD in the next scene.
		/// </summary>
		void OnDestroy()
		{
			m_Instance = null;
			toast_prefab = null;
		}

		#region [S] 초기 필수 정보값들 지정하는 부분. 초기 시작을 위해 반드시 사용되는 값임.

		//설정된 HP 정보 값 가지고, hp 정보 퍼센트 가지고 만드는 부분.
		public virtual void InitPlayerGauge(PlayerController player)
		{
			// Update mirrors this player's HP, stamina and stability each frame; until this runs
			// those bars are not updated.
			this.player = player;
			hp.ProgressColor = Util.GetAbnormalHPColor(AbnormalType.None);

			// Widths grow with skill values in units of 0.01%: a value of 2000 gives 550 * 1.2 =
			// 660; a value of 0 keeps the base 550.
			hp.Width = 550 * (1 + (float)player.Ability.GetSkillValue(SkillType.IncreaseHPGauge) * 0.0001f);
			st.Width = st_highlight.Width = 550 * (1 + (float)player.Ability.GetSkillValue(SkillType.IncreaseSTGauge) * 0.0001f);

			// The damage label sits at the right end of whichever bar is wider; with HP at 660 and
			// ST at 550 it lands 660 to the right of the HP bar.
			damage.Position = hp.Position + new Vector3(hp.Width < st.Width ? st.Width : hp.Width, 0); //damage위치는 hp.Width와 st.Width 연관관계.
			damage.IsVisible = false;
			// The first tween in the damage group is cast to a vector tween; it slides the label
			// from 90 left of its resting x to 10 right of it, at a fixed y of 5.
			dfTweenVector3 tv3 = tween.Tweens[0] as dfTweenVector3;
			Vector3 vec = damage.RelativePosition;
			vec.y = 5f;
			tv3.StartValue = vec - new Vector3(90f, 0, 0);
			tv3.EndValue = vec + new Vector3(10f, 0, 0);
		}

		#endregion

		//플레이어와 충돌하는 오브젝트들의 능력 버튼이 표시되도록 한다.
		public bool VisiblePicker(Picker picker)
		{
			// Returns false and changes nothing while the button is already showing.
			if(picker_button.IsVisible == false)
			{
				picker_button.IsVisible = true;
				cur_picker = picker;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Like VisiblePicker, but also plays the show-control particle when the button was newly
		/// shown.
		/// </summary>
		public bool VisiblePickerForTutorial(Picker picker)
		{
			if(VisiblePicker(picker))
			{
				Util.PlayParticle("Particle/UI/UI_ShowControl_01", picker_button.CachedTransform);
				return true;
			}
			return false;
		}
		public virtual void HidePicker(Picker picker)
		{
			// A picker that does not own the button cannot hide it; SetPickerButton passes null,
			// which hides the button only when no picker is current.
			if(cur_picker == picker)
			{
				if(picker_button != null)
				{
					picker_button.IsVisible = false;
				}
				cur_picker = null;
			}
		}

		public virtual void OnTriggerHit()
		{
			if(cur_picker != null)
				cur_picker.OnTriggerHit();
		}

		#region method toast
		public void AddToast(string text)
		{
			// Toasts are dropped while the toast controller's object is inactive; an instance
			// without a label is removed and destroyed instead of being queued.
			if(toast.gameObject.activeSelf)
			{
				dfControl control = toast.panel.AddPrefab(toast_prefab);
				dfLabel label = control.gameObject.GetComponentInChildren<dfLabel>();
				if(label != null)
				{
					label.Text = text;
					toast.AddToast(control);
				}
				else
				{
					toast.panel.RemoveControl(control);
					Destroy(control.gameObject);
				}
			}
		}
		public void ClearToast()
		{
			if(toast.gameObject.activeSelf)
				toast.Clear();
		}

		public void AddEventToast(params string[] messages)
		{
			event_toast.AddToast(messages);
		}
		public void RemoveEventToast()
		{
			event_toast.CancelToast();
		}
		#endregion

		#region method aim
		public void SetAim(Transform target)
		{
			// The ring is deactivated before re-attaching and reactivated afterwards, then Force
			// and a Play message snap it onto the new target; a null target leaves the current aim
			// unchanged.
			if(target != null)
			{
				aim.gameObject.SetActive(false);
				aim.attach = target.gameObject;
				aim.offset = Vector3.zero;
				aim.gameObject.SetActive(true);
				aim.enabled = true;
				aim.Force();
				aim.gameObject.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
			}
		}
		public void CancelAim()
		{
			// Returns early when the ring is already both inactive and disabled.
			if(!aim.gameObject.activeSelf && !aim.enabled)
				return;
			aim.enabled = false;
			aim.gameObject.SetActive(false);
		}
		#endregion

		#region method re recovery item
		public void UsePotion()
		{
			// Decrements the recovery count, refreshes the counter through the overridable view,
			// records the use and notifies the server; callers must make sure a potion remains,
			// since the count is decremented as is.
			--gm.Recovery;
			RefreshPotionCount();
			gm.Recorder.OnUsePortion();
			GameCore.Send_UsePortion();
			AddToast(Util.LocalizedContentsString("USEPORTION"));
		}
		#endregion
		#region method_skill

		public virtual void ClearSkill()
		{
			Util.AllRemoveChildControl(skills);
		}
		/// <summary>
		/// Adds one icon per call; the icon's first child is taken as its grade label, which is
		/// hidden for grade 0.
		/// </summary>
		public virtual void AddSkill(SkillType type, byte grade)
		{
			GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/SkillIcon") as GameObject;
			dfSprite sprite = skills.AddPrefab(prefab) as dfSprite;
			SDataSkill skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
			sprite.SpriteName = skill.IconName;

			dfLabel label = sprite.Controls[0] as dfLabel;
			if(grade != 0)
			{
				label.Text = grade.ToString();
			}
			else
			{
				label.IsVisible = false;
			}
			prefab = null;
		}
		#endregion

		public void AbnormalHPGauge(AbnormalType abnormal)
		{
			hp.ProgressColor = Util.GetAbnormalHPColor(abnormal);
		}

		#region method skill

		public void ResetAllCooltime()
		{
			Dictionary<Command, Cooltime>.Enumerator enumerator = cooltimes.GetEnumerator();
			while(enumerator.MoveNext())
				ResetCooltime(enumerator.Current.Key);
		}
		public void ResetCooltime(Command command)
		{
			Cooltime cooltime = null;
			if(cooltimes.TryGetValue(command, out cooltime))
				cooltime.Reset();
		}

		public void SetCooltime(Command command, Cooltime cooltime)
		{
			if(!cooltimes.ContainsKey(command))
				cooltimes.Add(command, cooltime);
		}
		#endregion

		public void SetSkillButton(VirtualSkill skill)
		{
			skill_control = skill;
		}

		//입력 - OK
		public virtual void SetPickerButton(dfButton btn)
		{
			picker_button = btn;
			//Hide할때, null이면 숨김처리.
			HidePicker(null);
		}

		public void SetBuffIcon(dfSprite icon)
		{
			icon.IsVisible = false;
		}

		#region method skill
		public void PlayCooltime(Command command, float time)
		{
			Cooltime cooltime = null;
			if(cooltimes.TryGetValue(command, out cooltime))
				cooltime.Play(time);
		}
		public bool CheckCooltime(Command command)
		{
			Cooltime cooltime = null;
			// Returns true when the command has no cooltime registered or when its cooltime's
			// Check returns true.
			return !cooltimes.TryGetValue(command, out cooltime) || cooltime.Check();
		}
		#endregion

		#region panel_menu_operation
		/// <summary>
		/// Builds the combo tip before pausing: the localized entry's Name becomes the heading and
		/// each line of Contents becomes one label, stacked and vertically centred. Only the six
		/// listed weapon types select an entry.
		/// </summary>
		protected virtual void Pause()
		{
			ClearHUD();

			SDataLocalize data = null; //title 이랑 contents 가져옴.

			switch(weapon_type) //장비의 타입에 따라서...
			{
			case BMNet.ItemType.DUAL:
				data = SystemDataMgr.Instance.LocalizeMgr.Find("DUALCOMBO");
				break;
			case BMNet.ItemType.GAUNTLET:
				data = SystemDataMgr.Instance.LocalizeMgr.Find("GAUNTLETCOMBO");
				break;
			case BMNet.ItemType.BLADE:
				data = SystemDataMgr.Instance.LocalizeMgr.Find("BLADECOMBO");
				break;
			case BMNet.ItemType.LANCE:
				data = SystemDataMgr.Instance.LocalizeMgr.Find("LANCECOMBO");
				break;
			case BMNet.ItemType.HAMMER:
				data = SystemDataMgr.Instance.LocalizeMgr.Find("HAMMERCOMBO");
				break;
			case BMNet.ItemType.TACHI:
				data = SystemDataMgr.Instance.LocalizeMgr.Find("TACHICOMBO");
				break;
			}
			//장비의 타입에 따라 설정된 Title 가져와서 넣어줌.
			comboTip_Name.Text = data.Name;

			//comboTip패널 내 아이템(리스트)을 넣어주고, 콤보패널 세로 중앙에 자리 잡도록 맞추어 준다.
			GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/ComboList") as GameObject;
			string[] array = data.Contents.Split('\n');
			int length = array.Length;
			float gap = 10f;
			dfLabel label = prefab.GetComponent<dfLabel>();
			// With panel height 300, label height 30, gap 10 and 3 lines, y = 150 - 40 * 0.5 * 3 +
			// 5 = 95, so labels go at 95, 135 and 175 and the block spans 95 to 205, centred on
			// 150.
			float y = comboTip_Contents.Height * 0.5f - ((label.Height + gap) * 0.5f * length) + (gap * 0.5f); //위치 맞추려고 설정한 값.
			for(int i = 0; i < length; ++i)
			{
				string str = array[i];
				dfLabel label_info = comboTip_Contents.AddPrefab(prefab) as dfLabel;
				label_info.Text = str;
				label_info.RelativePosition = new Vector3(0, y + ((label_info.Height + gap) * i));
			}
			prefab = null;
			gm.Pause();
		}
		protected virtual void Resume()
		{
			// Removes the labels added by Pause so the next pause starts from an empty tip panel.
			Util.AllRemoveChildControl(comboTip_Contents);
			gm.Resume();
		}

		public void OpenMenu()
		{
			// Opens only during play and when no popup is showing.
			if(gm.CurProcess != GameMgr.GameProcess.Play)
				return;

			if(PopupMgr.curPopup == null)
			{
				menu.IsVisible = true;

				string str = string.Empty;
				if(GameMgr.game_data != null)
				{
					// Main and observer quests, and sessions with no quest data, use the
					// QUESTPAUSE texts; other quest types use SALVATIONPAUSE.
					str = (GameMgr.game_data.QuestType == QuestType.MainQuest || GameMgr.game_data.QuestType == QuestType.Observer) ? "QUESTPAUSE" : "SALVATIONPAUSE";
				}
				else
				{
					str = "QUESTPAUSE";
				}

				int child_count = menu.Controls.Count;
				for(int child_index = 0; child_index < child_count; ++child_index)
				{
					dfControl control = menu.Controls[child_index];
					switch(control.name)
					{
					case "Title":
						{
							dfLabel label = control as dfLabel;
							label.Text = Util.LocalizedNameString(str);
						}
						break;
					case "Label":
						{
							dfLabel label = control as dfLabel;
							label.Text = Util.LocalizedContentsString(str);
						}
						break;
					}
				}
				ClearHUD();
				Pause();
			}
		}
		public void CloseMenu()
		{
			// Does nothing unless the menu is shown; the HUD is restored unless the game has
			// already ended.
			if(menu.IsVisible)
			{
				if(gm.CurProcess != GameMgr.GameProcess.End)
					VisibleHUD();
				menu.IsVisible = false;
				Resume();
			}
		}

		public void ExitGame()
		{
			CloseMenu();

			// Fails the quest after a 2-second fade to 80% black when the screen is clear, or at
			// once when a fade is already on screen.
			gm.CurProcess = GameMgr.GameProcess.WaitEnd;
			if(fade.Opacity == 0f)
			{
				StartCoroutine(FadeOut(2f, 0.8f, Color.black, gm.FailQuest));
			}
			else
			{
				gm.FailQuest();
			}
		}
		public virtual void RetryGame()
		{
			gm.ExitQuest(true);
		}
		#endregion

		#region panel_hud_operation
		public virtual void ClearHUD()
		{
			// Control sets are deactivated rather than destroyed; both toast kinds and, in a
			// running game, the chat are cleared too.
			hud.SetActive(false);

			if(mobile != null)
				mobile.SetActive(false);
			if(tablet != null)
				tablet.SetActive(false);


			ClearToast();
			RemoveEventToast();

			//[S] 인게임 채팅 정리.
			if(GameCore.IsInitialized)
			{
				ChatUI.Instance.Clear();
			}
			//[E]
		}
		public virtual void VisibleHUD()
		{
			// The first call destroys the control set unused on this device type, so later calls
			// find it null and only reactivate the kept set and the HUD root.
			if(Util.GetDeviceType() == Util.DeviceType.Tablet)
			{
				//테블릿으로 인식하는 경우 모바일용 버튼들을 지우고 테블릿용 버튼들을 보여줌.
				if(mobile != null)
				{
					DestroyImmediate(mobile); //즉시 모바일 버튼들 object를 지워버림.
				}
				tablet.SetActive(true);
			}
			else
			{
				mobile.SetActive(true);
				if(tablet != null)
				{
					DestroyImmediate(tablet);
				}
			}
			hud.SetActive(true);

		}

		//[S] 미니맵 활성/비활성 기능

		public void OnToggleMinimap()
		{
			// The new visibility is saved under the same key PlayTitle reads, so the choice is
			// restored at the next title.
			minimap.IsVisible = !minimap.IsVisible;

			if(GameCore.IsInitialized)
			{
				SaveDataMgr.WriteUserData(
					"?tag=MINIMAP",
					minimap.IsVisible
					);
				SaveDataMgr.SaveUserData();
			}
		}
		//[E] 

		//카메라 줌인 줌아웃 기능. 설정값을 저장한다.
		public void OnZoomInCamera()
		{
			// Stores false under the zoom-out key that Start reads to restore the choice.
			gm.LocalPlayer.CameraMan.ZoomInCamera();

			if(GameCore.IsInitialized)
			{
				SaveDataMgr.WriteUserData(
					"?tag=ZOOMOUT",
					false
					);
				SaveDataMgr.SaveUserData();
			}
		}
		public void OnZoomOutCamera()
		{
			gm.LocalPlayer.CameraMan.ZoomOutCamera();
			if(GameCore.IsInitialized)
			{
				SaveDataMgr.WriteUserData(
					"?tag=ZOOMOUT",
					true
					);
				SaveDataMgr.SaveUserData();
			}
		}
		public void FailUseConsumables(BMNet.Res_UseConsumable packet) //사용할 수없다는 패킷을 받았다.
		{
			// Undoes a resurrection when the server refuses the item: the single-use bottle kills
			// the local player again and the bulk one kills every comrade. Other return types are
			// ignored.
			switch(packet.return_type)
			{
			case (int)BMNet.ItemType.INK_BOTTLE_OF_RESURRECTION: //앰플형 잉크병 <-- 1회 부활 
				player.HP.KillMySelf(DestructionType.Normal); //잉크병 사용 실패시, 부활을 무효화 하기 위해서 플레이어를 죽인다.
				break;
			case (int)BMNet.ItemType.INK_BULK_OF_RESURRECTION: //용기형 잉크병 <-- 팀 부활 
				for(int i = 0, count = gm.Players.Count; i < count; ++i)
				{
					MoveController controller = gm.Players[i];
					if(controller is ComradeController)
					{
						controller.HP.KillMySelf(DestructionType.Normal); //잉크병 사용 실패시, 팀 부활을 무효화 하기 위해서 모든 동료를 죽인다.
					}
				}
				break;
			}
		}
		#endregion

		#region panel_virtual_controls_operation
		public void SetVirtualControls(string key, dfControl control)
		{
			// Registers or replaces a virtual button; in an initialized observer quest it starts
			// hidden.
			virtual_control[key] = control;

			if(GameCore.IsInitialized && GameMgr.game_data != null && GameMgr.game_data.QuestType == QuestType.Observer)
				control.IsVisible = false;
		}

		public void VisibleMoveControl(bool show_effect)
		{
			VisibleVirtualControl("Move", show_effect);
			// The pad range outline is shown without the particle even when show_effect is true.
			VisibleVirtualControl("VirtualPadRange", false);
		}
		protected void HideMoveControl()
		{
			HideVirtualControl("Move");
			HideVirtualControl("VirtualPadRange");
		}


		public void VisibleAttack1Control(bool show_effect)
		{
			VisibleVirtualControl("Attack1", show_effect);
		}
		protected void HideAttack1Control()
		{
			HideVirtualControl("Attack1");
		}


		public void VisibleAttack2Control(bool show_effect)
		{
			VisibleVirtualControl("Attack2", show_effect);
		}
		protected void HideAttack2Control()
		{
			HideVirtualControl("Attack2");
		}


		public void VisibleSkillControl(bool show_effect)
		{
			VisibleVirtualControl("Skill1", show_effect);
		}
		protected void HideSkillControl()
		{
			HideVirtualControl("Skill1");
		}


		public void VisibleGuardControl(bool show_effect)
		{
			VisibleVirtualControl("Guard", show_effect);
		}
		protected void HideGuardControl()
		{
			HideVirtualControl("Guard");
		}

		public void VisibleEvadeControl(bool show_effect)
		{
			VisibleVirtualControl("Evade", show_effect);
		}
		protected void HideEvadeControl()
		{
			HideVirtualControl("Evade");
		}

		public void VisibleTargetingControl(bool show_effect)
		{
			VisibleVirtualControl("Targeting", show_effect);
		}
		protected void HideTargetingControl()
		{
			HideVirtualControl("Targeting");
		}
		public void VisiblePotionControl(bool show_effect)
		{
			VisibleVirtualControl("Potion", show_effect);
		}
		protected void HidePotionControl()
		{
			HideVirtualControl("Potion");
		}

		public void VisibleGauge()
		{
			hp.IsVisible = true;
			st.IsVisible = true;
			stability.IsVisible = true;
			skills.IsVisible = true;
		}
		protected void HideGauge()
		{
			hp.IsVisible = false;
			st.IsVisible = false;
			stability.IsVisible = false;
			skills.IsVisible = false;
		}

		public void VisibleVirtualControl(string key, bool show_effect)
		{
			if(virtual_control.ContainsKey(key))
			{
				dfControl control = virtual_control[key];
				if(control != null)
				{
					control.IsVisible = true;
					// The particle plays only when requested and the control reports visible after
					// the assignment.
					if(control.IsVisible)
					{
						if(show_effect)
						{
							Util.PlayParticle("Particle/UI/UI_ShowControl_01", control.CachedTransform);
						}
					}
				}
			}
		}
		void HideVirtualControl(string key)
		{
			if(virtual_control.ContainsKey(key))
			{
				dfControl control = virtual_control[key];
				if(control != null)
				{
					control.IsVisible = false;
				}
			}
		}

		public virtual void SetObserveMode(bool observe)
		{
            // Targeting is left as it is in both branches; HideAllVirtualControls is the variant
            // that also hides it.
            if (observe)
            {
                HideAttack1Control();
                HideAttack2Control();
                HideEvadeControl();
                HideGuardControl();
                HideMoveControl();
                HidePotionControl();
                HideSkillControl();
                HideGauge();
            } else {
                VisibleAttack1Control(false);
                VisibleAttack2Control(false);
                VisibleEvadeControl(false);
                VisibleGuardControl(false);
                VisibleMoveControl(false);
                VisiblePotionControl(false);
                VisibleSkillControl(false);
                VisibleGauge();
            }
		}
		
		public void HideAllVirtualControls()
		{
			HideAttack1Control();
			HideAttack2Control();
			HideEvadeControl();
			HideGuardControl();
			HideMoveControl();
			HidePotionControl();
			HideSkillControl();
			HideTargetingControl();
			HideGauge();
		}

		public void Console()
		{

		}

		#endregion

		#region panel_achievement_operation
		//성과표.
		public void AchievementComplete(Achievement achievement)
		{
			// Daily and event achievements format the name keyed by index plus "_1" with the
			// grade, sub achievements use the name keyed by the index alone, and other types take
			// their content text from the upper-cased type name, where skill subjects show the
			// grade as a localized quest level instead of a number.
			if(complete_achievement == null)
			{
				complete_achievement = achievement;
				switch(achievement.AchievementType)
				{
				case AchievementType.DAILY:
				{
						dfLabel label = dailyAchievementPanel.GetComponentInChildren<dfLabel>();
						label.Text = string.Format(Util.LocalizedContentsString("DAILY"), string.Format(Util.LocalizedNameString(Util.AppendString(achievement.Index, "_1")), achievement.Grade));
						dailyAchievementPanel.BringToFront();
						dailyAchievementPanel.Opacity = 0f;
						dailyAchievementPanel.IsVisible = true;
					}
					StartCoroutine(AchievementFade(dailyAchievementPanel));
					break;
				case AchievementType.SUB:
					{
						dfLabel label = subAchievementPanel.GetComponentInChildren<dfLabel>();
						label.Text = string.Format(Util.LocalizedContentsString("SUBQUEST"), Util.LocalizedNameString(achievement.Index.ToString()));
						subAchievementPanel.BringToFront();
						subAchievementPanel.Opacity = 0f;
						subAchievementPanel.IsVisible = true;
					}
					StartCoroutine(AchievementFade(subAchievementPanel));
					break;
				case AchievementType.EVENT:
					{
						dfLabel label = achievementPanel.GetComponentInChildren<dfLabel>();
						label.Text = string.Format(Util.LocalizedContentsString("EVENT"), string.Format(Util.LocalizedNameString(Util.AppendString(achievement.Index, "_1")), achievement.Grade));
						achievementPanel.BringToFront();
						achievementPanel.Opacity = 0f;
						achievementPanel.IsVisible = true;
					}
					StartCoroutine(AchievementFade(achievementPanel));
					break;
				default:
					{
						dfLabel label = achievementPanel.GetComponentInChildren<dfLabel>();
						if(achievement.AchievementSubject == AchievementSubject.SKILL)
						{
							label.Text = string.Format(Util.LocalizedContentsString(achievement.AchievementType.ToString().ToUpper()), string.Format(Util.LocalizedNameString(Util.AppendString(achievement.Index, "_1")), Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", achievement.Grade))));
						}
						else
						{
							label.Text = string.Format(Util.LocalizedContentsString(achievement.AchievementType.ToString().ToUpper()), string.Format(Util.LocalizedNameString(Util.AppendString(achievement.Index, "_1")), achievement.Grade));
						}
						achievementPanel.BringToFront();
						achievementPanel.Opacity = 0f;
						achievementPanel.IsVisible = true;
					}
					StartCoroutine(AchievementFade(achievementPanel));
					break;
				}
			}
			else
			{
				complete_achievements.Enqueue(achievement);
			}
		}

		/// <summary>
		/// Same fade-in, hold and fade-out pattern as PlayTitle but with a one-second hold; at the
		/// end it clears the current achievement and starts the next queued one, so banners appear
		/// one after another.
		/// </summary>
		private IEnumerator AchievementFade(dfPanel panel)
		{
			float opacity = 0f;
			panel.Opacity = opacity;
			while(panel.Opacity < 1f)
			{
				yield return new WaitForEndOfFrame();
				if(gm.CurProcess != GameMgr.GameProcess.Pause)
				{
					panel.IsVisible = true;
					opacity += Time.deltaTime;
				}
				else
				{
					panel.IsVisible = false;
				}
				
				panel.Opacity = opacity;
			}
			
			float elapsed = 0f;
			while(elapsed < 1f)
			{
				yield return new WaitForEndOfFrame();
				if(gm.CurProcess != GameMgr.GameProcess.Pause)
				{
					panel.IsVisible = true;
					elapsed += Time.deltaTime;
				}
				else
				{
					panel.IsVisible = false;
				}
				
			}
			
			while(panel.Opacity > 0f)
			{
				yield return new WaitForEndOfFrame();
				if(gm.CurProcess != GameMgr.GameProcess.Pause)
				{
					panel.IsVisible = true;
					opacity -= Time.deltaTime;
				}
				else
				{
					panel.IsVisible = false;
				}
				panel.Opacity = opacity;
			}
			panel.IsVisible = false;
			complete_achievement = null;
			if(complete_achievements.Count > 0)
			{
				AchievementComplete(complete_achievements.Dequeue());
			}
		}
		#endregion

		#region method FadeInOut
		/// <summary>
		/// Holds the screen covered for delay seconds, then lowers opacity linearly over duration
		/// seconds; input passes through once opacity is at or below 0.6, and receive runs after
		/// the fade. With duration 0.5 at 60 fps opacity drops by about 0.033 a frame.
		/// </summary>
		public IEnumerator FadeIn(float delay, float duration, Color color, System.Action receive = null)
		{
			fade.Color = color;
			fade.IsInteractive = true;
			fade.Opacity = 1f;

			yield return new WaitForSeconds(delay);
			float elapsed = 0f;
			while(fade.Opacity > 0f) //불투명(1)에서 투명(0)이 될 때까지 줄여준다.
			{
				elapsed += Time.deltaTime / duration;
				fade.Opacity = 1 - elapsed;
				if(fade.Opacity <= 0.6f)
				{
					fade.IsInteractive = false;
				}
				yield return new WaitForEndOfFrame();
			}
			fade.IsInteractive = false;
			if(receive != null)
				receive();
			receive = null;
			fade.Opacity = 0f;
		}
		/// <summary>
		/// Fades only when the screen is currently clear, otherwise it goes straight to receive.
		/// Target opacity is capped at 1 and reached after about duration * opacity seconds, so 2
		/// and 0.8 take about 1.6 seconds.
		/// </summary>
		public IEnumerator FadeOut(float duration, float opacity, Color color, System.Action receive = null)
		{
			if(fade.Opacity == 0f)
			{
				opacity = Mathf.Min(opacity, 1f);
				fade.Color = color;
				fade.IsInteractive = true;
				fade.Opacity = 0f;
				float elapsed = 0f;
				while(fade.Opacity < opacity)
				{
					elapsed += Time.deltaTime / duration;
					fade.Opacity = elapsed;
					yield return new WaitForEndOfFrame();
				}
			}
			if(receive != null)
				receive();
		}
		#endregion

		protected virtual void Update()
		{
			if(player != null)
			{
				hp.Value = player.HP.NormalizedHP;
				st.Value = player.Stamina.NormalizedST;
				stability.Value = player.Status.NormalizeStability;
			}

			// Escape toggles the menu, and F11 and F12 hide or show every virtual button.
			if(UnityEngine.Input.GetKeyUp(KeyCode.Escape)) //ESC 버튼 누르면 메뉴 열고 닫기.
			{
				if(menu.IsVisible)
				{
					CloseMenu();
				}
				else
				{
					OpenMenu();
				}
			}

			// The stamina highlight rises at 10 opacity per second, about 0.1 seconds to full,
			// then falls at the same rate.
			if(use_highlight)
			{
				st_highlight.Opacity += Time.deltaTime * 10f;
				if(st_highlight.Opacity >= 1f)
					use_highlight = false;
			}
			else
			{
				if(st_highlight.Opacity > 0f)
					st_highlight.Opacity -= Time.deltaTime * 10f;
			}

			if(UnityEngine.Input.GetKeyUp(KeyCode.F11))
			{
				HideAttack1Control();
				HideAttack2Control();
				HideEvadeControl();
				HideGuardControl();
				HideMoveControl();
				HidePotionControl();
				HideSkillControl();
				HideTargetingControl();
			}
			if(UnityEngine.Input.GetKeyUp(KeyCode.F12))
			{
				VisibleAttack1Control(false);
				VisibleAttack2Control(false);
				VisibleEvadeControl(false);
				VisibleGuardControl(false);
				VisibleMoveControl(false);
				VisiblePotionControl(false);
				VisibleSkillControl(false);
				VisibleTargetingControl(false);
			}
		}

		public void HighlightST()
		{
			// Restarts the pulse from 0 even if one is already running.
			use_highlight = true;
			st_highlight.Opacity = 0f;
			AudioController.Play("UI_No_Stamina_01");
		}

		protected IEnumerator VisibleNoticeToast()
		{
			while(true)
			{
				Queue<WebController.ServerMessage> notices = WebController.Instance.Notice;
				if(notices != null && notices.Count > 0)
				{
					// Drains only the notices present at this check, adding one event toast per
					// notice with one entry per line.
					int length = notices.Count;
					for(int i = 0; i < length; ++i)
					{
						WebController.ServerMessage msg = notices.Dequeue();
						string[] messages = msg.message.Split('\n');
						notice_toast.AddToast(messages);
					}
				}

				yield return new WaitForSeconds(10f);
			}
		}
		void OnConversation()
		{
			
		}
		public void PlayConversation(int index, System.Action receiver)
		{
			StartCoroutine(conversation.PlayConversation(index, receiver));
		}

		#region method combo

		/// <summary>
		/// Resets the display for the current sequence: shows one sprite per command, hides the
		/// rest, stops all slot particles and sizes the panel at 85 per extra command, so 2 gives
		/// 175 and 5 gives 430. The queue is rebuilt from combo.Combo so entry restarts from the
		/// first command.
		/// </summary>
		private void InitCombo()
		{
			if(all_combo == null)
				return;

			superCombo.IsVisible = true;
			comboGauge.IsVisible = false;

			comboGauge.Value = 0f;

			combo_queue.Clear();

			int combo_count = combo.Combo.Length;
			for(int i = 0; i < 5; ++i)
			{
				combo_particle[i].Stop();
				if(i < combo_count) //최대 5회
				{
					dfSprite combo_sprite = combo_control[i];
					combo_sprite.IsVisible = true;
					combo_sprite.SpriteName = combo.Combo[i].ToString();
				}
				else
				{
					combo_control[i].IsVisible = false;
				}
			}

			switch(combo_count)
			{
			case 2:
				comboPanel.Width = 175;
				break;
			case 3:
				comboPanel.Width = 260;
				break;
			case 4:
				comboPanel.Width = 345;
				break;
			case 5:
				comboPanel.Width = 430;
				break;
			}

			dfGUIManager.RefreshAll(true);

			comboPanel.AutoArrange();

			comboStance.IsVisible = combo.Stance;

			combo_queue = new Queue<Command>(combo.Combo);
		}

		public void SetPrologueCombo(float value)
		{
			if(player != null)
			{
				player.Status.SetSuperComboGauge(value);
			}
			superCombo.IsVisible = false;
			comboGauge.IsVisible = true;
			comboGauge.Value = value;

			Util.PlayParticle("Particle/UI/UI_ShowControl_01", comboPanel.CachedTransform);
		}

		/// <summary>
		/// The list is loaded for weapon_type only once; each call picks a random sequence, resets
		/// the display and replays the gauge intro tween.
		/// </summary>
		public void SetCombo()
		{
			if(all_combo == null)
				all_combo = SystemDataMgr.Instance.ComboAttackMgr.Find(weapon_type);

			if(all_combo != null)
			{
				combo = all_combo[UnityEngine.Random.Range(0, all_combo.Count)];
				InitCombo();
				TweenCombo();
			}
		}

		/// <summary>
		/// A sequence starts only when a dash matches its first command, which arms a 2-second
		/// FailCombo timer. Each later match lights its slot and rearms the timer, and the last
		/// match completes the combo and returns true. A wrong non-dash fails it, while a wrong
		/// dash restarts the queue and stays in combo mode. For lances a stance unlike the
		/// sequence's fails it unless the input is a dash.
		/// </summary>
		public bool OnCombo(ComboType type, Command cmd, bool stance)
		{
			if(all_combo == null || combo_queue.Count == 0)
				return false;
			
			// Any input cancels the pending timeout; only the paths that keep the combo alive arm
			// a new one.
			CancelInvoke("FailCombo");
			if(weapon_type == BMNet.ItemType.LANCE && combo.Stance != stance)
			{
				if(type != ComboType.DASH)
					FailCombo();
			}
			else if(isCombo)
			{
				Command cmb = combo_queue.Dequeue();
				if(cmb.Equals(cmd))
				{
					// Slot of the command just matched: with four commands and two still queued, 4
					// - 2 - 1 = 1, the second slot.
					combo_particle[combo.Combo.Length - combo_queue.Count - 1].Play();
					if(combo_queue.Count == 0)
					{
						SuccessCombo();
						return true;
					}
					else
					{
						Invoke("FailCombo", 2f);
					}
				}
				else
				{
					if(type != ComboType.DASH)
						FailCombo();
					else
						InitCombo();
				}
			}
			else
			{
				if(type == ComboType.DASH)
				{
					Command cmb = combo_queue.Peek();
					if(cmb.Equals(cmd))
					{
						Invoke("FailCombo", 2f);
						isCombo = true;
						combo_particle[0].Play();

						combo_queue.Dequeue();
					}
				}
			}
			return false;
		}
		private void SuccessCombo()
		{
			if(isCombo)
			{
				isCombo = false;
				Util.PlayParticle("Particle/UI/UI_SuccessCombo_01", comboPanel.CachedTransform);
				EndCombo();
			}
		}
		public void FailCombo()
		{
			// Also called by name when the 2-second timeout expires; outside combo mode it only
			// cancels the timer, inside it resets the sequence to its start.
			CancelInvoke("FailCombo");
			if(all_combo == null)
				return;
			if(isCombo)
			{
				isCombo = false;
				InitCombo();
			}
		}

		//슈퍼 콤보를 완료 했을 때 초기화.
		protected void EndCombo()
		{
			// Stops all slot particles and swaps the command strip for an empty gauge, which
			// SetComboGauge then refills.
			if(all_combo == null)
				return;
			
			for(int i = 0; i < 5; ++i)
			{
				combo_particle[i].Stop();
			}
			superCombo.IsVisible = false;
			comboGauge.IsVisible = true;
			comboGauge.Value = 0f;
		}

		//콤보게이지 초기 상태 tween.
		public void TweenCombo()
		{
			// Hides and empties the gauge while the combo tween group replays from its start.
			comboGauge.IsVisible = false;
			comboGauge.Value = 0f;
			comboTween.Reset();
			comboTween.Play();
		}
		#endregion

		#region method skillcontrol 스킬 컨트롤.

		public void OnStartCharge()
		{
			if(skill_control != null)
			{
				skill_control.StartStep();
			}
		}
		public void OnCharging(int step)
		{
			if(skill_control != null)
			{
				skill_control.VisibleStep(step);
			}
		}
		public void OnEndCharge()
		{
			if(skill_control != null)
			{
				skill_control.EndStep();
			}
		}
		public void OnCancelCharge()
		{
			if(skill_control != null)
			{
				skill_control.HideStep();
			}
		}

		#endregion

		public void SetComboGauge(float value, bool is_add)
		{
			// Ignored while the gauge is hidden, that is, while a sequence is being entered.
			// Reaching 1 picks a new sequence instead of showing a full bar.
			if(comboGauge.IsVisible) //슈퍼 콤보 아닐때 
			{
				if(is_add) //콤보게이지 증가
				{
					Util.PlayParticle("Particle/UI/UI_Add_ComboGauge_01", comboGauge.CachedTransform);
				}

				if(value >= 1f)
				{
					SetCombo();
				}
				else
				{
					comboGauge.Value = value;
				}
			}
		}

		protected void ClearCombo()
		{
			superCombo.IsVisible = false;
			comboGauge.IsVisible = false;

			combo_queue.Clear();
		}

		public virtual void CauseOfDeath(MoveController death, Affect affect)
		{
			
		}
	}
}
