/*
 * Runs the local player character on top of the shared AI controller. It turns joystick input into
 * camera-relative commands and switches between manual play and the behavior-tree driven auto
 * mode. It also rebuilds combat stats from equipped items, stacked buffs, quick-slot skills and
 * per-level player data. Damage, guard, parry, groggy and death all pass through overridden hooks
 * that update the HP, stamina and status components, the HUD and the game manager's recorder, and
 * send RPCs to peers when a Photon connection exists. When networked, back attacks and part
 * attacks use a request/allow RPC handshake. The enableInput flag and the behavior tree's
 * HoldAI/ResumeAI calls are switched together as holds begin and end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// Unity adds these components when this one is attached; Init reads Stamina with GetComponent
	/// and does not check it for null.
	/// </summary>
	[RequireComponent(typeof(HP))]
	[RequireComponent(typeof(Status))]
	[RequireComponent(typeof(CharacterController))]
	[RequireComponent(typeof(Stamina))]
	public class PlayerController : AIController
	{
		// 캐릭터가 제어당한 상태에서 받는 경직 효과 시간
		public float pauseOnHit;

		///////////////////////////////////////////////

		public Transform pickupEffectPrefab;
		public int defenseLevel = 3;      // 방어 레벨

		/// <summary>
		/// Yaw-only rotation of the main camera, captured when SetScreenMovement runs; if the
		/// camera turns later, the input axes stay as they were until SetScreenMovement is called
		/// again.
		/// </summary>
		Quaternion screenMovementSpace;
		Vector3 screenMovementForward;  // 화면 기준의 앞방향. 즉, 'w'를 눌렀을 때 움직일 방향
		/// <summary>
		/// Screen-relative right direction, used for the x axis of the joystick input in
		/// SetCommand.
		/// </summary>
		Vector3 screenMovementRight;

		/// <summary>
		/// Assigned from the Player singleton in Reset; SetAbility only rebuilds stats while it is
		/// non-null.
		/// </summary>
		Player player;
		/// <summary>
		/// Manual-mode input gate. Cut scenes, being back-held and running a back or part attack
		/// clear it, and their end handlers set it again. While it is false, SetCommand stops
		/// movement and replaces the command with None.
		/// </summary>
		bool enableInput;
		/// <summary>
		/// True while the behavior tree drives the character (auto mode). Only SetManualPlay and
		/// SetAutoPlay change it.
		/// </summary>
		bool useAI;
		/// <summary>
		/// Idle countdown in seconds before manual play returns to auto mode; 0 means no countdown
		/// has started.
		/// </summary>
		float waitForPlayerInput;

		CameraMan cameraMan;
		/// <summary>
		/// Assigned by SetData and read by SetAbility, so SetData has to run before stats are built
		/// for a bound player.
		/// </summary>
		List<SDataSkill> skills;    // 플레이어의 스킬 리스트
		List<InventoryData> items;  // 플레이어의 장착된 아이템 리스트
		/// <summary>
		/// Assigned by SetWeapon; drives Weapon_Type, the action data key and GetWeaponGrade.
		/// </summary>
		SDataItem weapon;
		PrologueMgr prologueMgr;	// NOTE [Prologue]
		/// <summary>
		/// Player affect data found by name in SetAbility. RecoverHP and OnPart_Release overwrite
		/// its AttackRate on this object before each use.
		/// </summary>
		SDataAffect hpRecover;

		/// <summary>
		/// Stack counts per buff skill; SetAbility adds a skill's ability once for each count.
		/// </summary>
		Dictionary<SDataSkill, byte> buffs = new Dictionary<SDataSkill, byte>();	// Key is the skill, value is the number of the skill

		/// <summary>
		/// Seconds left before the parry-amplify particle may show again. TryGuard sets it to 2 and
		/// Update counts it down to 0.
		/// </summary>
		float addGuardLevelEffectCoolTime;
		bool isSuperCombo;

		/// <summary>
		/// Team-deathmatch carry-over: when backupHP is above 0, SetAbility restores health and
		/// extra life from these two fields and then zeroes both, so they are used once.
		/// </summary>
		public float backupHP;
		public float backupLife;

		public bool EnableInput { get { return enableInput; } }
		public bool UseAI { get { return useAI; } }
		public CameraMan CameraMan { get { return cameraMan; } }

		/// <summary>
		/// Gives (ItemType)(-1) when no weapon is set. That value matches no case in the weapon
		/// switches, so the shake ranges stay 0 and the fatal-attack facing is not flipped.
		/// </summary>
		public ItemType Weapon_Type
		{
			get { return (weapon != null) ? weapon.Type : (ItemType)(-1); }
		}

		/// <summary>
		/// Target-side record of the attacker whose back attack was granted in
		/// RPC_CheckIfBackAttack; while it is set, further requests are refused. RPC_OnBack_Hold,
		/// OnDie and Reset clear it.
		/// </summary>
		MoveController waitForBackAttack;
		/// <summary>
		/// Target-side record of a granted part-attack request; RPC_OnPart_Hold, ReleaseGroggy,
		/// OnDie and Reset clear it.
		/// </summary>
		MoveController waitForPartAttack;
		/// <summary>
		/// Attacker-side flag for a back-attack request still waiting for its RPC_AllowBack_Attack
		/// reply. It also makes RPC_CheckIfBackAttack refuse incoming requests.
		/// </summary>
		bool tryBackAttack;

		#region Overriding
		///////////////////////////////////
		// 오버라이딩

		protected override void Start()
		{
			// 캐릭터 정보 셋팅(HUD 캐릭터 명, HP바 이름표)
			if(playerHUD != null) {
				// Fills the HUD's name and HP gauge once the component starts.
				playerHUD.InitPlayerGauge(this);
			}
		}

		/// <summary>
		/// Keeps the behavior tree from starting when it is enabled; SetAutoPlay enables and
		/// resumes it explicitly.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			if(behaviorTree != null) {
				behaviorTree.StartWhenEnabled = false;
			}

			stamina = GetComponent<Stamina>();

			if(characterController != null) {
				// A small step offset limits how high a ledge CharacterController.Move may climb.
				characterController.stepOffset = 0.1f;
			}

			// Non-null only when the game manager is a PrologueMgr; many methods below switch
			// their behavior on it.
			prologueMgr = gm as PrologueMgr;

			// Multiplier for navigation speed in MoveTo; 1 leaves naviSpeed unchanged.
			moveCapacity = 1f;
		}

		/// <summary>
		/// Re-initializes the character, including after Revive. Tag, layer, Player binding and
		/// team are set before base.Reset runs. The "player" layer set here is what
		/// GetHostileLayers keys on, and it restores the layer after OnDie switched it to "dead".
		/// </summary>
		public override void Reset()
		{
			gameObject.tag = "Player";
			gameObject.layer = LayerMask.NameToLayer("player");

			player = Player.Instance;
			teamType = TeamType.Blue;
			
			base.Reset();

			if(cameraMan != null) {
				// Rebinds the camera to this character if a CameraMan was already assigned.
				cameraMan.Reset(this);
			}

			SetScreenMovement();

			// Re-enables input that a hold or cut scene may have cleared before the reset.
			enableInput = true;

			SetManualPlay();	// 게임 시작은 매뉴얼로

			// 헌터는 몸에 BreakablePart 가 없지만 맞아서 PartGauge 가 깎일 수도 있음
			BreakablePart[] breakable_part = GetComponentsInChildren<BreakablePart>();
			// Marks every BreakablePart under the player as unbreakable; part gauges may still
			// drop from hits.
			for(int i = 0; i < breakable_part.Length; ++i) {
				breakable_part[i].neverBreak = true;
			}

			// 플레이어 전용 변수
			addGuardLevelEffectCoolTime = 0f;
			// Clears handshake and pending-request state so a reset or revived player can be
			// grabbed again and can request attacks again.
			waitForBackAttack = null;
			waitForPartAttack = null;
			tryBackAttack = false;
		}

		// NOTE [LoadThread] : 레벨 에디터에서 로드하지 않고 임시로 부착한 경우 추가 로드를 진행한다.
		public override void LoadAdditionalData()
		{
			// Pools the pickup effect so CreateParticle in OnPickupItem and OnHPOrbPickup can
			// reuse instances.
			base.LoadAdditionalData();

			if(pickupEffectPrefab != null) {
				Pools.AddToParticlePool(this, pickupEffectPrefab.gameObject);
			}
		}

		public void SetCharacterInfo(int lv)
		{
			// Sets the level that SetAbility uses to look up SDataPlayer rows.
			level = lv;
		}

		/// <summary>
		/// Applies the game manager's player skin values to each enabled renderer, and only to the
		/// shader properties its material exposes. Renderer.material gives each renderer its own
		/// material instance, so other objects keep their colors.
		/// </summary>
		protected override void SetSkinMaterial()
		{
			GameMgr.SkinMaterial skin_material = gm.playerMaterial;
			Renderer[] renderer_target = GetComponentsInChildren<Renderer>();
			for(int i = 0, end = renderer_target.Length; i < end; ++i) {
				Renderer nextRenderer = renderer_target[i];

				if(nextRenderer.enabled) {
					if(nextRenderer.material.HasProperty("_Color"))
						nextRenderer.material.SetColor("_Color", skin_material.mainColor);
					if(nextRenderer.material.HasProperty("_SpecColor"))
						nextRenderer.material.SetColor("_SpecColor", skin_material.specularColor);
					if(nextRenderer.material.HasProperty("_ReflectColor"))
						nextRenderer.material.SetColor("_ReflectColor", skin_material.reflectionColor);
					if(nextRenderer.material.HasProperty("_Shininess"))
						nextRenderer.material.SetFloat("_Shininess", skin_material.shininess);
					if(nextRenderer.material.HasProperty("_Intensity"))
						nextRenderer.material.SetFloat("_Intensity", GameCore.UseLight ? skin_material.intensity : gm.playerIntensity_NoLight);
				}
			}
		}
		#endregion

		/// <summary>
		/// Stores the camera and resets it onto this character; camera_man is dereferenced at once,
		/// so it must not be null.
		/// </summary>
		public void SetCameraMan(CameraMan camera_man)
		{
			cameraMan = camera_man;
			cameraMan.Reset(this);
		}

		// 컨트롤러 입력을 위해 현 화면에 대한 방향을 구합니다.
		public void SetScreenMovement()
		{
			// Only the y angle is kept, so the axes stay horizontal however far the camera
			// pitches. Example: camera yaw 90° gives forward = world +X and right = world −Z.
			screenMovementSpace = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0);
			screenMovementForward = screenMovementSpace * Vector3.forward;
			screenMovementRight = screenMovementSpace * Vector3.right;
		}

		/// <summary>
		/// Disables input and the HUD's UI camera for a cut scene; playerHUD and cameraMan must be
		/// set.
		/// </summary>
		public void OnStartCutScene()
		{
			enableInput = false;
			playerHUD.uiCamera.enabled = false;
			cameraMan.OnStartCutScene();
		}

		/// <summary>
		/// Reverses OnStartCutScene.
		/// </summary>
		public void OnEndCutScene()
		{
			enableInput = true;
			playerHUD.uiCamera.enabled = true;
			cameraMan.OnEndCutScene();
		}

		// 아이템을 착용 및 탈착했을 때 능력치를 갱신하기 위해 호출되는 함수입니다. 적용이 바로 이루어집니다.
		public void ResetAbility()
		{
			float total_hp = hp.maxHealth;
			float cur_hp = hp.health;
			SetAbility();

			// Keeps the damage already taken when the maximum changes. Example: max 1000, health
			// 600; new max 1200 gives 600 + 1200 − 1000 = 800.
			hp.health = cur_hp + hp.maxHealth - total_hp;

			if(playerHUD != null) {
				playerHUD.InitPlayerGauge(this);
			}
		}

		/// <summary>
		/// Rebuilds stats in a fixed order: weapon element, abnormal and guard level from items,
		/// then the summed item ability, stacked buffs and quick-slot skills, then the level row.
		/// HP, stamina, speed and status limits are derived last from the finished ability. Skill
		/// values are scaled by 0.0001, so a value of 1500 means +15%.
		/// </summary>
		protected override void SetAbility()
		{
			base.SetAbility();

			// Clears the HUD skill icons before the buffs and skills below add them back.
			playerHUD.ClearSkill();

			if(player != null) {
				// Each weapon-category item overwrites the element, abnormal and guard values, so
				// the last weapon in the list wins.
				for(int i = 0, end = items.Count; i < end; ++i) {
					InventoryData cur_item = items[i];
					SDataItem cur_item_data = SystemDataMgr.Instance.ItemMgr.Find(cur_item.item_index, false);
					if(cur_item_data.Category == ItemCategory.weapon) {
						elementType = cur_item_data.Ability.ElementType;
						abnormalType = cur_item_data.Ability.AbnormalType;
						guardLevel = cur_item_data.Ability.GuardLevel;
					}
				}

				// Replaces the whole ability, which is why buffs and skills are added only after
				// this line.
				ability = AbilityCalculator.GetAbility(items);
				
				// 헌터 뒤잡기 가능 여부
				backAttackable = true;

				foreach(var pair in buffs) {
					int cnt = 0;

					// 스킬이 중복될 경우
					while(cnt < pair.Value) {
						// A buff stacked 3 times adds its ability three times.
						ability.Add(pair.Key.Ability);
						++cnt;
					}

					playerHUD.AddSkill(pair.Key.Type, pair.Value);
				}

				// 퀵슬롯에 장착된 스킬을 적용.
				// NOTE 스테이지 또는 튜토리얼 모드가 아닌 경우는 스킬이 적용되지 않습니다.
				if(GameCore.IsInitialized && GameMgr.game_data != null) {
					// Quick-slot skills apply only when GameCore is initialized and game data
					// exists; the HUD shows them with count 0.
					for(int i = 0, end = skills.Count; i < end; ++i) {
						SDataSkill cur_skill = skills[i];
						ability.Add(cur_skill.Ability);
						playerHUD.AddSkill(cur_skill.Type, 0);
					}
				}

				// 캐릭터 메타데이터 : 힘, 안정, 체력소모 세팅
				SDataPlayer player_data = SystemDataMgr.Instance.PlayerMgr.Find(level);
				// Without a row for this level, HP, stamina, speed and status limits are left as
				// they were.
				if(player_data != null) {
					ability.Force += player_data.Force;
					ability.Stability += player_data.Stability;
					ability.DecStability += player_data.DecStability;

					if(hp != null) {
						// 데스매치의 경우, 직전 HP를 유지
						if(GameMgr.game_data != null && GameMgr.game_data.QuestType == QuestType.team_deathmatch && backupHP > 0f) {
							// Team deathmatch with a saved HP: sets the new maximum but keeps the
							// previous health and extra life, then zeroes the backups so they
							// apply once.
							hp.maxHealth = AbilityCalculator.GetMaxHP(player_data, ability);
							hp.health = backupHP;
							hp.SetExtraLife(backupLife);

							backupHP = 0f;
							backupLife = 0f;
						}
						else {
							hp.maxHealth = AbilityCalculator.GetMaxHP(player_data, ability);
							hp.Reset();
							// Extra life is a share of max HP. Example: max 2000 with
							// hp_regeneration 500 gives 2000 × 0.05 = 100.
							float extraLife = hp.maxHealth * (ability.GetSkillValue(SkillType.hp_regeneration) * 0.0001f);
							hp.SetExtraLife(extraLife);
						}
					}

					if(stamina != null) {
						stamina.maxStamina = AbilityCalculator.GetMaxST(player_data, ability);
						stamina.maxRecoverPerSec = player_data.Max_ST_Recover;
						// Example: base recovery 20 per second with resume_stamina 2500 gives 20 ×
						// 1.25 = 25.
						stamina.maxRecoverPerSec *= (1f + ability.GetSkillValue(SkillType.resume_stamina) * 0.0001f);
						stamina.Reset();
					}

					curMoveSpeed = moveSpeed;
					// Example: moveSpeed 4 with move_speed 1500 gives 4 + 0.6 = 4.6 to run and 2.3
					// to walk.
					curMoveSpeed += moveSpeed * (ability.GetSkillValue(SkillType.move_speed) * 0.0001f);
					speedRun = curMoveSpeed;
					speedWalk = curMoveSpeed / 2.0f;                                                    // 걷기 속도

					if(status != null) {
						// Example: Stability 100 with stability_up 2000 gives 120.
						status.MaxStability = ability.Stability * (1 + ability.GetSkillValue(SkillType.stability_up) * 0.0001f);

						// 초당 스테빌리티 감소량
						status.MaxDecStabilityPerSec = hp.maxHealth * (ability.DecStability * 0.0001f);

						// 그로키는 몬스터보다 HP 가 높으므로 강해지지 않도록 스킬의 영향을 제거합니다.
						status.SetGroggyAffect(GetAffect(AffectType.Groggy.ToString()));

						// 아노말리
						Abnormal abnormal;

						// Each of the four abnormals present on the status gets the level row's
						// resistance as its maximum and the player affect data of the same name;
						// missing ones are skipped.
						abnormal = status.GetAbnormal(AbnormalType.Stun);
						if(abnormal != null) {
							abnormal.maxValue = player_data.StunResist;
							abnormal.SetAffectData(GetAffect(AbnormalType.Stun.ToString()));
						}

						abnormal = status.GetAbnormal(AbnormalType.Weak);
						if(abnormal != null) {
							abnormal.maxValue = player_data.WeakResist;
							abnormal.SetAffectData(GetAffect(AbnormalType.Weak.ToString()));
						}

						abnormal = status.GetAbnormal(AbnormalType.Poison);
						if(abnormal != null) {
							abnormal.maxValue = player_data.PoisonResist;
							abnormal.SetAffectData(GetAffect(AbnormalType.Poison.ToString()));
						}

						abnormal = status.GetAbnormal(AbnormalType.Explosion);
						if(abnormal != null) {
							abnormal.maxValue = player_data.ExplosionResist;
							abnormal.SetAffectData(GetAffect(AbnormalType.Explosion.ToString()));
						}

						// Resets the status after its maxima are set, so it starts from the new
						// values.
						status.Reset();
					}

					// 캐릭터 메타데이터 : 회복 옵션 세팅
					hpRecover = GetAffect(AffectType.HPRecover.ToString());
					if(hpRecover != null) {
						// Binds the recovery affect data to this character for RecoverHP and
						// OnPart_Release.
						hpRecover.Init(this);
					}
				}
			}
		}
		#region Controller

		/// <summary>
		/// Dead characters and those without a game manager or camera get no target. The monster
		/// focused by the camera marker wins; otherwise the base search runs only in auto mode.
		/// Manual play without a marker returns false.
		/// </summary>
		public override bool SearchTargetController()
		{
			// 죽었으면 타겟을 구하지 않습니다.
			if(!hp.IsAlive) {
				return false;
			}

			// 게임 매니져가 없을 때는 타겟을 구하지 않습니다.
			if(gm == null) {
				return false;
			}

			// 카메라 맨이 있을 때만 타겟을 구합니다.
			if(cameraMan) {
				// 마커 조준 중인 몬스터가 우선 타겟입니다.
				MonsterController target = cameraMan.FocusedMonster;
				if(target) {
                    SetTargetController(target);
					return true;
				}

				// 마커 조준 중인 몬스터가 없을 때에는 기본 방식으로 타겟을 구합니다.
				if(useAI && base.SearchTargetController()) {
                    return true;
				}
			}

			return false;
		}

		public override void SetTargetController(MoveController target)
		{
			// In auto mode the camera follows the chosen monster as well; non-monster targets are
			// passed on as null.
			if(UseAI) {
				// 카메라 타겟 설정
				CameraMan.SetTargetMonster(target as MonsterController, false);
			}

			base.SetTargetController(target);
		}

		public override void ClearTargetController()
		{
			// In auto mode, drops the camera's monster target as well.
			if(UseAI) {
				cameraMan.ClearTargetMonster(false);
			}

			base.ClearTargetController();
		}

		public override bool IsAiming()
		{
			// Aiming means the camera currently has a focused monster.
			if(cameraMan != null && cameraMan.FocusedMonster != null) {
				return true;
			}

			return false;
		}

		#endregion

		/// <summary>
		/// Runs the base update, then applies movement with gravity and ticks the guard-effect
		/// cooldown.
		/// </summary>
		protected override void Update()
		{
			base.Update();

			//////////////////////
			// 중력 적용 및 전투 불능 체크

			if(!hp.IsAlive) {
				if(status.IsGroggy) {
					// Works on a copy so RemoveAffect can change holdingAffects during the loop.
					// Only groggy affects are applied, and each one is removed once Apply reports
					// it activated.
					List<Affect> affects = new List<Affect>(holdingAffects);
					for(int i = 0, end = affects.Count; i < end; ++i) {
						Affect nextAffect = affects[i];
						if(nextAffect is Affect_Groggy) {
							bool activated = nextAffect.Apply();
							if(activated) {
								RemoveAffect(nextAffect);
							}
						}
					}
				}
				// A downed character skips movement and timers.
				return;
			}

			if(characterController != null) {
				// Horizontal speed is zeroed while part or back attacking, while groggy and while
				// the animation is paused.
				Vector3 move = speed;
				if(IsPartAttacking || IsBackAttacking) {
					move = Vector3.zero;
				}

				if(status.IsGroggy) {
					move = Vector3.zero;
				}

				if(characterAnimation.IsPause()) {
					move = Vector3.zero;
				}

				// Gravity is a fixed 9.8 downward per second added every frame, not an accumulated
				// velocity. In auto mode with no motion and no fall, Move is skipped. Example:
				// speed (0,0,5) at deltaTime 0.02 moves (0,−0.196,0.1).
				if(!useAI || move != Vector3.zero || IsFalling) {
					move.y -= 9.8f;
					characterController.Move(move * Time.deltaTime);
				}
			}

			//////////////////////
			// 타이머

			addGuardLevelEffectCoolTime -= Time.deltaTime;
			if(addGuardLevelEffectCoolTime <= 0f) {
				addGuardLevelEffectCoolTime = 0f;
			}

		}

		protected override void CheckGround()
		{
			base.CheckGround();

			if(IsFalling) {
				// Drop in height measured from where the fall started.
				float fall_height = startFallingPoint.y - cachedTransform.position.y;

				// 일정 높이 이상 떨어지면 낙하 애니메이션을 재생합니다.
				if(fall_height > 0.1f && characterAnimation != null && !IsBackAttacking && !IsPartAttacking) {
					// Falls over 0.1 play the falling animation unless a back or part attack is
					// running.
					characterAnimation.Falling();
				}

				// 너무 높이 떨어지면 낙하 데미지를 받습니다.
				if(fall_height > 5f) {
					// Each call that sees a drop over 5 adds a FallDamage affect and, when
					// connected, sends RPC_FallDie to the other clients.
					AddAffect(FallDamage());

					// NOTE [NetSync]
					if(PhotonNetwork.connected) {
						photonView.RPC("RPC_FallDie", PhotonTargets.Others);
					}
				}
			}
		}

		#region Action

		//////////////////////////////////
		// Action

		// JoystickController 에서 이쪽을 호출합니다.
		public override void SetCommand(Vector3 move_input, Command cmd, bool is_playerinput)
		{
			if(characterAnimation == null) {
				return;
			}

			// 조작 불능
			if(!hp.IsAlive) {
				return;
			}

			// 후잡기 중이거나, 부위 공격 중에는 플레이어가 조작할 수 없습니다.
			if(!IsBackAttacking && !IsPartAttacking) {
				ChangePlayMode(move_input, cmd, is_playerinput);
			}

			// 오토 모드
			if(useAI) {
				// 오토 모드일 땐 플레이어의 입력을 받지 않습니다.
				if(is_playerinput) {
					return;
				}

				// AI commands go to the animation unchanged, without screen mapping.
				characterAnimation.SetCommand(move_input, cmd);
			}
				// 매뉴얼 모드
			else {
				// 입력 불능
				if(!enableInput) {
					// With input disabled, movement stops and the command becomes None.
					Move(Vector3.zero);
					cmd = Command.None;
				}

				// 후잡기 중이거나, 부위 공격 중에는 플레이어의 조작을 막습니다.
				if(IsBackAttacking || IsPartAttacking) {
					Move(Vector3.zero);
					cmd = Command.None;
				}

				// 실제 방향
				Vector3 screen_dir = Vector3.zero;
				switch(gm.CurProcess) {
					// Before the start, movement and commands are both blocked. At the end only
					// the command is dropped, and the direction stays zero.
					case GameMgr.GameProcess.WaitStart:
						Move(Vector3.zero);
						cmd = Command.None;
						break;
					case GameMgr.GameProcess.End:
						cmd = Command.None;
						break;
					default: {
							// 스턴 상태에서는 행동이 제한됩니다.
							if(status.IsAbnormalActivate(AbnormalType.Stun)) {
								// While stunned the command is dropped and the direction stays
								// zero.
								cmd = Command.None;
							}
							else {
								// Maps stick axes onto camera axes. Example: camera yaw 0 and
								// input (1,1) gives (1,0,1), normalized to about (0.707,0,0.707).
								screen_dir = (move_input.x * screenMovementRight) + (move_input.y * screenMovementForward);
								screen_dir.Normalize();
							}
							break;
						}
				}

				// 준비 중일 때에는 입력된 명령을 실행하지 않습니다.
				// NOTE: gm 이 없을 때도 있습니다 (몬스터로 게임 도중 이동하여 테스트하는 경우 등..)
				if(gm != null) {
					// Passed by ref, so the game manager may change both direction and command.
					gm.OnSetCommand(ref screen_dir, ref cmd);
				}

				// commandQueue에 들어간 명령어를 처리합니다.
				if(Time.timeScale > 0) {
					// With Time.timeScale at 0, the command is not passed on.
					characterAnimation.SetCommand(screen_dir, cmd);
				}
			}
		}

		/// <summary>
		/// Locks or unlocks the camera; locking also notifies the prologue manager.
		/// </summary>
		public void OnTargeting(bool isTargeting)
		{
			if(cameraMan == null) {
				return;
			}

			if(isTargeting) {
				cameraMan.Lock();

				// 시점 변경시
				if(prologueMgr != null) {
					prologueMgr.OnTargeting();
				}
			}
			else {
				cameraMan.UnLock();
			}
		}

		/// <summary>
		/// Adds the actions for the current weapon under the key formed from the weapon type's enum
		/// text. Names already present are skipped, so the first registration wins; each new entry
		/// is Init-ed before it is added. SetAffects runs after the list is complete.
		/// </summary>
		protected override void SetActionDatas()
		{
			base.SetActionDatas();

			string nextKey = "" + Weapon_Type;
			List<SDataAction> dataList = SystemDataMgr.Instance.PlayerActionMgr.Find(nextKey);
			if(dataList != null) {
				for(int j = 0, end = dataList.Count; j < end; ++j) {
					SDataAction nextData = dataList[j];

					// 처음에 무기별 이벤트가 모두 등록되어 있어서, 중복은 피하기 위해 key 가 없는 경우에만 add
					if(!actionDatas.ContainsKey(nextData.Name)) {
						nextData.Init(this);
						actionDatas.Add(nextData.Name, nextData);
					}
				}
			}

			SetAffects();
		}

		public override SDataAffect GetAffect(string name)
		{
			// Player affects come from the player affect table, not the generic one.
			return SystemDataMgr.Instance.PlayerAffectMgr.Find(name);
		}

		/// <summary>
		/// Returns a guard strength: 0 means not guarded and 1 means guarded without enough
		/// stamina. Otherwise the result is guardLevel plus 3 when parry amplify procs. In the
		/// prologue, a positive grade from the manager wins.
		/// </summary>
		public override int TryGuard(Vector3 attack_dir)
		{
			// NOTE [Prologue]
			if(prologueMgr != null) {
				int grade = prologueMgr.TryGuard();
				if(grade > 0) {
					return guardLevel + grade;
				}
			}

			// 타겟이 캐릭터 앞이거나, 컨트롤러 조절 중일 대만 방어합니다.
			if(characterAnimation != null && characterAnimation.IsGuarding() && attack_dir != Vector3.zero) {
				// The guard holds only while guarding, with a non-zero attack direction whose
				// angle to the facing is above guardAngle. Example: guardAngle 120 and angle 150
				// guards; angle 90 does not.
				float angle = Vector3.Angle(attack_dir, cachedTransform.forward);
				if(Mathf.Abs(angle) > guardAngle) {
					// 스테이지의 스태미너 - 방어에 성공할 때마다 50씩 깎입니다.
					if(stamina.IsEnough(50.0f)) {
						if(stamina.stamina > 0f) {
							int successParry = 0;
							// The proc chance is the parry_amplify_grade skill value. The particle
							// and its RPC are throttled to once per 2 seconds by
							// addGuardLevelEffectCoolTime.
							if(Util.CheckProbability((int)ability.GetSkillValue(SkillType.parry_amplify_grade)))
							{
								successParry = 3;
								if(addGuardLevelEffectCoolTime <= 0f) {
									SDataSkill skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(SkillType.parry_amplify_grade);
									if(skill != null) {
										skill.ShowParticleEffect(this);
									}
									addGuardLevelEffectCoolTime = 2f;

									// NOTE [NetSync]
									if(PhotonNetwork.connected) {
										this.photonView.RPC("RPC_ShowGuardSkill", PhotonTargets.Others);
									}
								}
							}

							// Example: guardLevel 2 with a proc returns 5, without one 2.
							return guardLevel + successParry;
						}
					}
					else {
						return 1;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// After a parry the base class accepts, the player is invincible for 1 second and Skill1
		/// starts a reduced cooldown that the behavior tree learns of. Example: skill_cooltime_down
		/// 2000 turns 30 seconds into 24.
		/// </summary>
		public override bool OnSuccessParry(MoveController attacker)
		{
			if(base.OnSuccessParry(attacker)) {
				hp.Invincible(1.0f);

				// 스킬 효과 up
				float cool_time = 30f;
				cool_time *= 1f - (ability.GetSkillValue(SkillType.skill_cooltime_down) * .0001f);
				playerHUD.PlayCooltime(Command.Skill1, cool_time);

				// NOTE [behaviorTree]
				if(behaviorTree != null) {
					behaviorTree.OnUseSkill(cool_time);
				}

				// NOTE [NetSync]
				if(PhotonNetwork.connected) {
					this.photonView.RPC("RPC_SuccessParry", PhotonTargets.Others);
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Ignored once dead. Fatal hits pause the animation for pauseOnHit seconds when it is
		/// above 0. The camera shakes and the physical damage is recorded under the web character
		/// serial.
		/// </summary>
		public override void OnHit(Affect_Damage affect)
		{
			if(!hp.IsAlive) {
				return;
			}

			if(pauseOnHit > 0f && affect.GetActionType() == ActionType.Fatal) {
				StartCoroutine(HitDelay(pauseOnHit));
			}

			ShakeCameraOnHit(affect);

			if(gm != null && WebController.Instance != null) {
				gm.Recorder.AddAttackDamage(WebController.Instance.character_sn, affect.GetPhysicalDamage());
			}
		}

		/// <summary>
		/// Chooses shake strength by weapon type, with a larger range for big hits; any other type,
		/// including no weapon, shakes with 0.
		/// </summary>
		protected void ShakeCameraOnHit(Affect_Damage affect)
		{
			float small_range = 0.0f;
			float big_range = 0.0f;

			// NOTE: 카메라 흔들림이 Util.ShakeCamera()에 구현되어 있습니다.
			switch(Weapon_Type) {
				case ItemType.pistol:
					small_range = 0.05f;
					big_range = 0.08f;
					break;

				case ItemType.sub_machine:
					small_range = 0.08f;
					big_range = 0.11f;
					break;

				case ItemType.assault_rifle:
					small_range = 0.05f;
					big_range = 0.08f;
					break;

				case ItemType.shotgun:
					small_range = 0.04f;
					big_range = 0.07f;
					break;

				case ItemType.sword:
					small_range = 0.08f;
					big_range = 0.11f;
					break;

				case ItemType.hammer:
					small_range = 0.08f;
					big_range = 0.11f;
					break;
			}

			// 강한 피격인 경우 더 크게 흔듭니다.
			Util.ShakeCamera(affect.IsBigDamage() ? big_range : small_range);
		}

		/// <summary>
		/// Pauses the animation for waitTime seconds. The alive and animation checks run only
		/// before the pause.
		/// </summary>
		IEnumerator HitDelay(float waitTime)
		{
			if(!hp.IsAlive)
				yield break;
			if(characterAnimation == null)
				yield break;

			characterAnimation.Pause();

			yield return new WaitForSeconds(waitTime);

			characterAnimation.Resume();
		}

		/// <summary>
		/// Filters first: no damage while part attacking, while back attacking someone, from anyone
		/// other than the current back-holder, or while untouchable. It then applies HP damage,
		/// records stats and feeds stability. It plays hit reactions and may pause the AI, updates
		/// the HUD and hands the hit to the deathmatch manager when connected.
		/// </summary>
		public override void OnDamage(Affect_Damage affect)
		{
			// 부위 공격 중에는 데미지를 받지 않습니다.
			if(IsPartAttacking) {
				return;
			}

			// 후잡기를 할 때에는 데미지를 받지 않습니다.
			if(backAttackTo != null) {
				return;
			}

			// 후잡기 공격자의 공격이 아니라면 받지 않습니다.
			if(backAttackBy != null && affect.Creator != backAttackBy) {
				return;
			}

			// 닷지 중에는 무적
			if(characterAnimation.IsUntouchable()) {
				return;
			}

			// NOTE [Prologue]
			if(prologueMgr != null) {
				prologueMgr.OnPlayerDamage(affect);
			}

			//////////////////////
			// HP

			if(hp != null) {
				float prev_hp = hp.health;
				// The game manager's suspend flag is passed into HP damage handling.
				hp.OnDamage(affect, gm.IsSuspend);

				// NOTE [Prologue]
				if(prologueMgr == null && !gm.IsSuspend && affect.Creator != null && !affect.Creator.IsNetPlayer() && prev_hp <= hp.health) {
					// Invincible 스킬 적용 시, Invincible 남은 시간만큼은 조건체크 하지 않습니다.
					if (!hp.IsInvincible) { 
						gm.Recorder.SetQuest(1);
					}
				}
			}

			if(!gm.IsSuspend) {
				float damage = affect.GetPhysicalDamage();
				gm.Recorder.OnPlayerDamage(damage);
			}

			if(affect.Creator != null) {
				var creator = affect.Creator as ComradeController;
				if(creator != null) {
					// Damage from a ComradeController is also recorded against that comrade's
					// serial.
					gm.Recorder.AddDamageByCorrupt(creator.Comrade_Sn, affect.GetPhysicalDamage());
				}
			}

			// Stability, animation and HUD handling run only for survivors.
			if(!hp.IsAlive) {
				return;
			}

			//////////////////////
			// 스테빌리티

			if(status != null) {
				status.OnDamage(affect);

				// 전투 불능이 되지 않았을 때만 애니메이션 및 AI 처리
				if(!status.IsGroggy) {
					// Hit step from the status decides the reaction. Explosions always pause the
					// AI; other hits pause it only for a step above 1, so step 2 pauses and step 1
					// does not.
					int hitstep = status.GetHitStep(affect);
					characterAnimation.Hit(affect, hitstep, backAttackBy != null);

					bool pause_ai = false;
					switch(affect.GetAffectType()) {
						case AffectType.Explosion:
							pause_ai = true;
							break;

						default:
							if(hitstep > 1) {
								pause_ai = true;
							}
							break;
					}

					if(pause_ai) {
						// Pausing the AI disables the navigation agent and tells the behavior
						// tree; behaviorTree is not null-checked here.
						DisableNaviAgent();
						behaviorTree.OnDamage(affect);
					}
				}
			}

			//////////////////////
			// HUD

			if(playerHUD != null && affect.GetPhysicalDamage() > 0f) {
				// The HUD updates only for hits with physical damage above 0.
				playerHUD.UpdateHP(this, affect, this.Ability);
			}

			/////////////////////
			// NOTE [NetSync]

			if(PhotonNetwork.connected) {
				// NOTE DeathMatch 에서만 데미지를 동기화 합니다.
				DeathMatchMgr dm = gm as DeathMatchMgr;
				// Only a DeathMatchMgr receives damage for network sync.
				if(dm != null) {
					dm.OnPlayerDamage(affect);
				}
			}
		}

		/// <summary>
		/// Clears pending handshake state first. A fatal blow from another team, while not
		/// part-held, not yet groggy and with a status, downs the player instead of killing. The
		/// player moves to the "dead" layer, combat and grabs are ended, affects are cleared, the
		/// HP gauge is removed and groggy starts. Any other case runs the real death.
		/// </summary>
		public override void OnDie(Affect_Damage affect)
		{
			waitForBackAttack = null;
			waitForPartAttack = null;
			tryBackAttack = false;

			// 치사인 공격이고, 후잡기나 부위 파괴로 죽은 경우가 아니면 즉사하지 않습니다.
			if(affect.IsFatal() && partAttackBy == null && status != null && !status.IsGroggy && affect.Creator.TeamType != TeamType.None && teamType != affect.Creator.TeamType) {
				// 그로기 진입 레이어로 바꿉니다.
				gameObject.layer = LayerMask.NameToLayer("dead");

				EndCombat();
				behaviorTree.OnDie(affect);

				// 전투 불능 처리
				if(status != null) {
					status.OnDie();
				}

				// 후잡기
				if(backAttackTo != null) {
					// A running back attack is ended; otherwise back-hold state is reset.
					EndBack_Attack();
				}
				else {
					ResetBack_Attack();
				}

				backAttackTo = null;

				// 부위 제거
				if(partAttackTo != null) {
					// A running part attack is ended before the reference is cleared.
					EndPart_Attack();
				}

				partAttackTo = null;

				checkGroundTime = 0f;

				ClearAniActions();
				ClearAllAffects();

				// 그림자 오브젝트 거부
				if(decalShadow != null) {
					decalShadow.gameObject.SetActive(false);
				}

				if(playerHUD != null) {
					playerHUD.RemoveHP(this);
				}

				// 그로기 상태 돌입
				status.StartGroggy(affect.Creator);

				if(PhotonNetwork.connected) {
					// Sends the creator's owner so peers can resolve the attacker, along with the
					// affect name, action type and direction.
					this.photonView.RPC("RPC_StartGroggy", PhotonTargets.Others, affect.Creator.photonView.owner,
						affect.Name, affect.GetActionType(), affect.AttackDir);
				}

				// Tells the attacker it downed this player; for players that sets the behavior
				// tree's FatalTarget.
				affect.Creator.OnMakeFatal(this);
				return;
			}

			// Real death path.
			base.OnDie(affect);

			if(affect.Creator != null) {
				var creator = affect.Creator as ComradeController;
				if(creator != null) {
					gm.Recorder.AddPlayerKilledByCorrupt(creator.Comrade_Sn);
				}
				affect.Creator.OnKillPlayer(this, affect);
			}

			if(gm != null) {
				// Starts the manager's death handling; OnEnd later calls EndPlayerDie.
				gm.StartPlayerDie();

				if(!gm.IsSuspend) {
					float damage = affect.GetPhysicalDamage();
					gm.Recorder.OnPlayerDamage(damage);
				}
			}

			if(PhotonNetwork.connected) {
				// Sends RPC_OnDie only for a named affect with a creator, using the creator's
				// owner or, when the creator has no photonView, this player's owner.
				if(affect.Name != string.Empty && affect.Creator != null) {
					if(affect.Creator.photonView != null)
						photonView.RPC("RPC_OnDie", PhotonTargets.Others, affect.Creator.photonView.owner,
							affect.Name, affect.GetActionType(), affect.AttackDir);
					else
						photonView.RPC("RPC_OnDie", PhotonTargets.Others, photonView.owner,
							affect.Name, affect.GetActionType(), affect.AttackDir);
				}

				// While connected, the game manager is treated as a NetMatchMgr.
				NetMatchMgr net = gm as NetMatchMgr;
				net.OnPlayerDie(affect, this);
			}
		}

		public override void OnExplosion(float timeMS, Exploder.ExploderObject.ExplosionState state)
		{
			// When an explosion finishes, each active fragment uses light probes and is rotated
			// −90° about X. With decay settings present it gets a Dissolve (reused if already
			// attached) copied from them and starts dissolving. The character's own renderers are
			// then hidden.
			switch(state) {
				case Exploder.ExploderObject.ExplosionState.ExplosionFinished:
					List<Exploder.Fragment> fragments = Exploder.FragmentPool.Instance.GetActiveFragments();

					for(int i = 0, end = fragments.Count; i < end; ++i) {
						Exploder.Fragment nextFragment = fragments[i];

						nextFragment.meshRenderer.useLightProbes = true;
						nextFragment.transform.Rotate(new Vector3(1f, 0f, 0f), -90f);

						if(decay != null) {
							Dissolve dissolve = nextFragment.gameObject.GetComponent<Dissolve>();
							if(dissolve == null) {
								dissolve = nextFragment.gameObject.AddComponent<Dissolve>();
							}

							dissolve.dissolveShader = decay.dissolveShader;
							dissolve.dissolvePattern = decay.dissolvePattern;
							dissolve.dissolveEmissionColor = decay.dissolveEmissionColor;
							dissolve.dissolveSpeed = decay.dissolveSpeed;
							dissolve.dissolveThickness = decay.dissolveThickness;

							dissolve.DissolveIt();
						}
					}

					Util.SetRendererRecursively(cachedTransform, false);

					break;
			}
		}

		protected override void OnEnd() {
			base.OnEnd();

			// Ends the manager's player-death handling started in OnDie.
			if(gm != null) {
				gm.EndPlayerDie();
			}
		}

		/// <summary>
		/// As a killer, reports only poison kills to GameCore.
		/// </summary>
		public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
		{
			var poison = affect as Affect_Poison;
			if(poison != null) {
				GameCore.Send_PlayerDie("Poison");
			}
		}

		/// <summary>
		/// In a NetMatchMgr the reset runs without checks. Elsewhere only a dead player resets and
		/// plays the revive animation. In every case the player is not targetable for 2 seconds,
		/// until the Targetable method is invoked.
		/// </summary>
		public void Revive()
		{
			// NOTE: 헌터는 죽는 순간 애니메이션을 빼앗아와서 Idle 상태로 만들고 OnPlayerDie 을 실행하므로 Tranceiver 를 Disable 할 수 없음. 타임아웃에 의해서만 Reset.
			if(gm is NetMatchMgr) {
				Reset();
			}
			else {
				if(hp.IsAlive) {
					return;
				}

				Reset();

				if(characterAnimation != null) {
					characterAnimation.Revive();
				}
			}

			// 부활을 했을 때, 몬스터에게 바로 공격당하는 것을 방지하기 위해 2초동안만 공격대상으로 제외시킵니다.
			targetable = false;
			Invoke("Targetable", 2.0f);
		}
		#endregion

		#region Status

		///////////////////////////
		// 이상 상태

		public override void MakeStun(float hold_time)
		{
			if(!hp.IsAlive) {
				return;
			}

			if(!IsInvoking("ReleaseStun")) { // 이미 스턴상태라면 스턴시간 연장은 없음
				characterAnimation.Stun();
				Invoke("ReleaseStun", hold_time);

				// Stops motion and holds the AI for the stun; ReleaseStun resumes it.
				Stop();
				behaviorTree.HoldAI();
			}
		}

		public override void ReleaseStun()
		{
			// Cancels any pending timed release so an early release does not run again later.
			if(IsInvoking("ReleaseStun")) {
				CancelInvoke("ReleaseStun");
			}
			characterAnimation.ReleaseStun();
			behaviorTree.ResumeAI();
		}

		#endregion

		#region Skill/Quick_Potion/Stamina

		/// <summary>
		/// Returns false without a HUD or while cmd is still cooling down. Cooldowns of 30 seconds
		/// or more are cut by skill_cooltime_down. Example: 40 with 2500 gives 30; a 20-second
		/// cooldown is unchanged. The final value goes to the HUD, the behavior tree and the
		/// recorder.
		/// </summary>
		public override bool StartSkillCoolTime(Command cmd, float cool_time)
		{
			if(playerHUD != null) {
				// 쿨타임 중에는 스킬을 사용할 수 없습니다.
				if(!playerHUD.CheckCooltime(cmd)) {
					return false;
				}

				float cur_cool_time = cool_time;
				// 쿨타임이 긴 스킬은 쿨타임 감소 스킬의 영향을 받습니다.
				if(cur_cool_time >= 30f) {
					cur_cool_time *= 1f - (ability.GetSkillValue(SkillType.skill_cooltime_down) * .0001f);
				}

				playerHUD.PlayCooltime(cmd, cur_cool_time);

				if(behaviorTree != null) {
					behaviorTree.OnUseSkill(cur_cool_time);
				}

				gm.Recorder.OnUseSkill(cur_cool_time);

				return true;
			}

			return false;
		}
			
		/// <summary>
		/// While evading, movement is boosted by the evasion skill. Example: evasion 1000 adds 10%
		/// of move.
		/// </summary>
		public override void Move(Vector3 move)
		{
			if(characterAnimation == null) {
				return;
			}

			// 피격 중 회피가 가능할 때
			Vector3 evade_factor = Vector3.zero;
			if(characterAnimation.animator != null && characterAnimation.IsEvading()) {
				evade_factor = move * ability.GetSkillValue(SkillType.evasion) * 0.0001f;
			}

			base.Move(move + evade_factor);
		}

		public override bool ResumeStamina(float resume)
		{
			// In the prologue, while the HUD stamina gauge is hidden, this reports success without
			// touching stamina.
			if(prologueMgr != null && playerHUD != null && playerHUD.st != null && playerHUD.st.IsVisible == false) {
				return true;
			}
			if(stamina != null) {
				float prevST = stamina.stamina;
				// NOTE [NetSync]
				if(base.ResumeStamina(resume)) {
					// NOTE [Prologue]
					if(prologueMgr == null && !gm.IsSuspend && prevST <= stamina.stamina) {
						gm.Recorder.SetQuest(0);
					}
					return true;
				}
			}
			return false;
		}

		public override void RecoverHP()
		{
			// Needs a positive gm.Recovery and recovery data. Heals at rate 5000 plus the
			// hp_recover_up skill value, then uses a potion on the HUD.
			if (gm.Recovery > 0 && hpRecover != null) {
				Affect_HPRecover recover = new Affect_HPRecover();

				hpRecover.AttackRate = 5000;
				hpRecover.AttackRate += (int)ability.GetSkillValue(SkillType.hp_recover_up);

				recover.Init(this, this, ActionType.Enclose, hpRecover, Vector3.zero, false);
				recover.Apply();

				playerHUD.UsePotion();
			}
		}

		#endregion

		#region BackAttack

		/// <summary>
		/// When the base class accepts the hold, plays the held animation, blocks input and holds
		/// the AI until OnBack_Release.
		/// </summary>
		protected override bool OnBack_Hold(MoveController attacker)
		{
			if(base.OnBack_Hold(attacker)) {
				if(characterAnimation != null) {
					characterAnimation.Back_Hold();
				}
				enableInput = false;		// 입력 불가능
				behaviorTree.HoldAI();
				return true;
			}
			return false;
		}

		protected override void OnBack_Release()
		{
			// Restores input and AI only if the player survived the hold.
			base.OnBack_Release();

			if(!hp.IsAlive) {
				return;
			}

			enableInput = true;         // 입력 가능
			behaviorTree.ResumeAI();
		}

		public override bool StartBack_Attack(MoveController target)
		{
			// On success, blocks input, records the back attack and holds the AI until
			// EndBack_Attack.
			if(base.StartBack_Attack(target)) {
				enableInput = false;        // 입력 불가능

				gm.Recorder.OnBackAttack();

				if(behaviorTree != null) {
					behaviorTree.HoldAI();
				}
				return true;
			}
			return false;
		}

		public override void EndBack_Attack()
		{
			// Ignored when no back attack is running.
			if(backAttackTo == null) {
				return;
			}

			// 후잡기가 끝나면 근처의 몬스터들을 밀려나게 합니다.
            int layer = GetHostileLayers();
			// Pushes every hostile controller within 3 units, except this one and the victim, with
			// "Push2".
			Collider[] cols = Physics.OverlapSphere(cachedTransform.position, 3f, layer);
			for(int i = 0, end = cols.Length; i < end; ++i) {
				Collider col = cols[i];
				MoveController nextTarget  = col.GetComponent<MoveController>();
				if(nextTarget != null) {
					if(nextTarget == this || nextTarget == backAttackTo)
						continue;
					
					nextTarget.OnPushed(this, "Push2");
				}
			}

			base.EndBack_Attack();

			// Input and AI return only if the attacker is still alive.
			if(!hp.IsAlive) {
				return;
			}

			enableInput = true;
			behaviorTree.ResumeAI();
		}

		// from JoystickController  // CameraMan
		public override bool TryBackAttack(MoveController target)
		{
			// NOTE [Prologue]
			if(prologueMgr != null) {
				return false;
			}
			if(IsPartAttacking) {
				return false;
			}
			if(IsBackAttacking) {
				return false;
			}
			if(target != null) {
				if(PhotonNetwork.connected) {
					if(!tryBackAttack) {
						target.photonView.RPC("RPC_CheckIfBackAttack", target.photonView.owner, photonView.owner);
						tryBackAttack = true;
					}
				}
				else {
					return StartBack_Attack(target);
				}
			}
			return false;
		}

		/// <summary>
		/// Same checks as TryBackAttack, but when networked it sends the request without checking
		/// or setting tryBackAttack; target must be non-null.
		/// </summary>
		public bool TryBackAttackTo(MoveController target)
		{
			// NOTE [Prologue]
			if(prologueMgr != null) {
				return false;
			}
			if (IsPartAttacking) {
				return false;
			}
			if (IsBackAttacking) {
				return false;
			}

			if(PhotonNetwork.connected) {
				target.photonView.RPC("RPC_CheckIfBackAttack", target.photonView.owner, photonView.owner);
			}
			else {
				return StartBack_Attack(target);
			}
			return false;
		}

		#endregion

		#region PartAttack

		/// <summary>
		/// When networked, asks the target's owner via RPC_CheckIfPartAttack, whose grant arrives
		/// in RPC_AllowPart_Attack. Offline, calls the target's OnPart_Hold directly.
		/// </summary>
		public override void TryPartAttack(MoveController target, BreakablePart breakable_part)
		{
			if(PhotonNetwork.connected) {
				target.photonView.RPC("RPC_CheckIfPartAttack", target.photonView.owner, photonView.owner, breakable_part.part);
			}
			else {
				// 부위 잡기를 시도합니다.
				// 플레이어는 일정 시간 내에 다른 Player 에 의해 타겟되지 않습니다.
				target.OnPart_Hold(this, breakable_part);
			}
		}

		// 다른 컨트롤러로부터 부위 잡기를 시도했을 시 호출됩니다.
		public override bool OnPart_Hold(MoveController attacker, BreakablePart breakable_part)
		{
			// 스턴 타입의 경우 잡기 불가
			if(characterAnimation.IsStiffen()) {
				return false;
			}
			// 같은 팀은 잡기 불가
			if(teamType == attacker.TeamType) {
				return false;
			}
			// 전투 불능 상태일 때만 잡힙니다.
			if(hp.IsAlive) {
				return false;
			}
			if(partAttackBy != null) {
				return false;
			}

			if(attacker != null) {
				// 부위 공격 시도자가 죽었으면 잡히지 않습니다.
				if(!attacker.HP.IsAlive) {
					return false;
				}

				// 다른 플레이어에게 후잡기를 당했으면 잡기 안됨
				if(attacker.IsBackAttacking || attacker.IsPartAttacking) {
					return false;
				}

				if(status != null) {
					status.EndGroggy();
				}

				Stop();

				characterAnimation.Part_Hold(breakable_part);

				// 공격자에 대한 설정
				partAttackBy = attacker;
				partAttackBy.StartFatal_Attack(this, breakable_part);

				// 잡혀 있는 동안 더 이상 타겟팅되지 않습니다.
				breakable_part.gameObject.layer = LayerMask.NameToLayer("dummy");

				StartCoroutine(playerHUD.FadeIn(0f, 1.5f, Color.black));

				return true;
			}

			return false;
		}

		public override void OnPart_Hit(BreakablePart breakable_part)
		{
			// Plays the part-hit animation for the given part.
			characterAnimation.Part_Hit(breakable_part);
		}

		// 부위 공격을 시도중이면서 놓아주어야 할 경우 호출됩니다.
		public override void OnPart_Release(BreakablePart breakable_part)
		{
			// 치명상으로 인식합니다.
			// 원래 동기화를 위해 Affect 를 Alloc 에서 생성하는 구조이지만, 동기화할 데이터가 없으므로 
			// 로컬 액션으로 일단 처리합니다.
			SDataAffect damage = new SDataAffect();
			if(damage != null) {
				damage.Type = AffectType.Damage;
				if(explodeOnDie && GameCore.UseGore) { // 폭발사
					damage.DestructionType = DestructionType.Blast;
				}
				else {
					damage.DestructionType = DestructionType.None;
				}
				damage.AttackRate = 10000;
				damage.ElementRate = 10000;
				damage.AbnormalRate = 10000;
				damage.DefenseRate = 10000;
				damage.NormalAttackLevel = 1;
				damage.GuardAttackLevel = 1;
				damage.Defensible = false;
				damage.NumDot = 1;
				damage.EffectName = string.Empty;
				damage.EffectDummyName = string.Empty;
				damage.Fatal = false;

				Affect_Damage local_action = new Affect_Damage();
				local_action.Init(partAttackBy, this, ActionType.Enclose, damage, Vector3.zero, false);
				OnDie(local_action);

				//////////////////////
				// HPRecover 스킬을 적용시킵니다.
				if(hpRecover != null) {
					Affect_HPRecover recover = new Affect_HPRecover();

					hpRecover.AttackRate = 4000;
					recover.Init(this, partAttackBy, ActionType.Enclose, hpRecover, Vector3.zero, false);
					recover.Apply();
				}
			}

			// Clears the holder so later hits and groggy checks no longer see a part hold.
			partAttackBy = null;
		}

		public override void OnMakeFatal(MoveController target)
		{
			if(behaviorTree != null) {
				// Records the downed player as the behavior tree's fatal target; EndPart_Attack
				// clears it.
				behaviorTree.FatalTarget = target;
			}
		}

		#endregion

		#region GroggyLogic

		public override void MakeGroggy(float hold_time)
		{
			// 기절 상태에 또 실려고 하면 명령이 다시 실행되고 리턴타입 Affect_Groggy 에 의해 Clone 이 생기지 않는 문제가 있으므로 방어
			if(status.IsGroggy) {
				return;
			}

			characterAnimation.Groggy();

			// ai 정지, 기절해제 인보크
			base.MakeGroggy(hold_time);
		}

		/// <summary>
		/// Skipped while part-held or when not groggy. Ends groggy and takes the last attacker from
		/// the status. It then runs OnDie with a local non-fatal damage credited to that attacker,
		/// clears part-hold state, tells peers and runs the base release.
		/// </summary>
		public override void ReleaseGroggy()
		{
			// 부위 제거 중에는 기절이 풀리지 않습니다.
			if(partAttackBy != null) {
				return;
			}

			MoveController last_attacker = null;
			if(status != null) {
				if(!status.IsGroggy) {
					return;
				}

				last_attacker = status.EndGroggy();
			}

			SDataAffect damage = new SDataAffect();
			if(damage != null) {
				damage.Type = AffectType.Damage;
				damage.DestructionType = DestructionType.None;
				damage.AttackRate = 10000;
				damage.ElementRate = 10000;
				damage.AbnormalRate = 10000;
				damage.DefenseRate = 10000;
				damage.NormalAttackLevel = 1;
				damage.GuardAttackLevel = 1;
				damage.Defensible = false;
				damage.NumDot = 1;
				damage.EffectName = string.Empty;
				damage.EffectDummyName = string.Empty;
				damage.Fatal = false;

				Affect_Damage local_action = new Affect_Damage();
				local_action.Init(last_attacker, this, ActionType.Enclose, damage, Vector3.zero, false);
				OnDie(local_action);
			}
			partAttackBy = null;
			waitForPartAttack = null;

			// NOTE [NetworkSync]
			if(PhotonNetwork.connected) {
				photonView.RPC("RPC_ReleaseGroggy", PhotonTargets.Others);
			}

			base.ReleaseGroggy();
		}

		#endregion

		#region [NetSync] Attack

		/// <summary>
		/// Ignored while another grab runs. It holds the AI, stores the part, places the player
		/// beside the target, plays the weapon's finishing motion, blocks input, notifies GameCore,
		/// fades the HUD and records the fatal attack.
		/// </summary>
		public override void StartFatal_Attack(MoveController target, BreakablePart breakable_part)
		{
			if(IsPartAttacking || IsBackAttacking) {
				return;
			}

			behaviorTree.HoldAI();
			partAttackTo = breakable_part;

			//////////////////////
			// 나란히 붙인다.

			Vector3 target_forward = target.CachedTransform.forward;
			Vector3 target_position = target.CachedTransform.position;

			// Per part and weapon, decides whether to face the target's forward or its reverse.
			// Example: shin_l with a pistol keeps the target's forward; shin_r with a pistol
			// reverses it; other parts keep it.
			switch(breakable_part.part) {
				case BodyParts.shin_l:
					switch(Weapon_Type) {
						case ItemType.pistol:
							break;
						case ItemType.shotgun:
							target_forward = -target_forward;
							break;
						case ItemType.sub_machine:
							target_forward = -target_forward;
							break;
						case ItemType.assault_rifle:
							target_forward = -target_forward;
							break;
						case ItemType.sword:
							target_forward = -target_forward;
							break;
						case ItemType.hammer:
							target_forward = -target_forward;
							break;
					}
					break;

				case BodyParts.shin_r:
					switch(Weapon_Type) {
						case ItemType.pistol:
							target_forward = -target_forward;
							break;
						case ItemType.shotgun:
							target_forward = -target_forward;
							break;
						case ItemType.sub_machine:
							break;
						case ItemType.assault_rifle:
							break;
						case ItemType.sword:
							target_forward = -target_forward;
							break;
						case ItemType.hammer:
							target_forward = -target_forward;
							break;
					}
					break;
			}

			// Stands 0.01 units behind the target position along the chosen facing, snapped to the
			// ground.
			cachedTransform.position = Util.GetGroundContact(target_position - (target_forward * 0.01f));
			cachedTransform.forward = target_forward;

			// 무기 공격 모션으로 결정타 공격을 수행합니다.
			characterAnimation.Fatal_Attack(breakable_part);
			base.StartFatal_Attack(target, breakable_part);

			enableInput = false;

			GameCore.Send_FatalAttack();

			StartCoroutine(playerHUD.FadeIn(0f, 1.5f, Color.black));

			gm.Recorder.OnFatalAttack();
		}

		#endregion

		/// <summary>
		/// Alive players take affects normally. Downed players accept only groggy affects, and only
		/// when not yet groggy and not part-held. A groggy affect that activates is stopped; one
		/// that does not is held for Update to retry. Stun, weak, poison and explosion affects are
		/// sent to peers with the creator's owner.
		/// </summary>
		public override void AddAffect(Affect affect)
		{
			if(hp.IsAlive) {
				base.AddAffect(affect);
			}
			else {
				// 전투 불능 상태가 아닐 때는 기절 이상을 발동시키지 않습니다.
				// 부위 공격 중일 때에도 기절 affect 를 받지 않습니다.
				if(!status.IsGroggy && partAttackBy == null) {
					if(affect is Affect_Groggy) {
						// 예약
						bool activated = affect.Apply();
						// 처리가 끝나면 Holding 목록에서 삭제합니다.
						if(activated) {
							affect.Stop();
						}
						else {
							holdingAffects.Add(affect);
						}
					}
				}
			}

			// NOTE [NetSync]
			if(PhotonNetwork.connected) {
				switch(affect.GetAffectType()) {
					case AffectType.Stun:
					case AffectType.Weak:
					case AffectType.Poison:
					case AffectType.Explosion:
						photonView.RPC("RPC_ActivateAbnormal", PhotonTargets.Others, affect.Creator.photonView.owner, affect.GetAffectType());
						break;
				}
			}
		}

		// 부위 공격을 시작합니다.
		public override void StartPart_Attack(BreakablePart breakable_part)
		{
			// Ignored while another grab runs.
			if(IsPartAttacking || IsBackAttacking) {
				return;
			}

			behaviorTree.HoldAI();
			partAttackTo = breakable_part;

			// 공격 대상을 바라봅니다.
			Transform target = partAttackTo.transform;
			// Places the player 1 unit from the part on the horizontal line toward the player,
			// facing the part. y is zeroed after normalizing, so a higher part gives a shorter
			// offset. Example: player (3,0,0) and part (0,4,0) give (0.6,0,0), so the player
			// stands at (0.6,4,0) snapped to ground.
			Vector3 forward = (cachedTransform.position - target.position).normalized;
			forward.y = 0f;
			cachedTransform.position = Util.GetGroundContact(target.position + (forward * 1f));
			if(forward != Vector3.zero) {
				// NOTE Monster System 의 Update 쪽에서 forward 와 described forward(-forward) 가 차이가 발생합니다. 간혹 오차가 0.0x
				// 이상 발생하여 타게팅 대상으로 회전하도록 처리됩니다. 일단 조치로 cachedTransform.forward = -forward 를 코드를 사용했습니다.
				cachedTransform.forward = -forward;
			}

			// 부위 뗴어내기 애니메이션
			characterAnimation.Part_Attack();

			base.StartPart_Attack(breakable_part);

			enableInput = false;

			// Input stays off until EndPart_Attack.
			gm.Recorder.OnPartAttack();
		}

		public override void EndPart_Attack()
		{
			// Does nothing when no part attack is running.
			if(partAttackTo != null) {
				MoveController owner = partAttackTo.GetOwner();
				Vector3 dir_diff = cachedTransform.position - owner.CachedTransform.position;
				float min_radius = owner.GetRadius() + GetRadius() + 0.1f;

				// If the player is closer than both radii plus 0.1, it is moved out to that
				// distance on the NavMesh, facing the owner. Example: radii 1 and 0.5 give 1.6; at
				// distance 1 the player moves out to 1.6.
				if(min_radius > dir_diff.magnitude) {
					Vector3 dir = dir_diff.normalized;
					dir.y = 0;
					cachedTransform.position = Util.GetClosestPointOnNavMesh(owner.CachedTransform.position + (dir * min_radius), 100f);
					cachedTransform.forward = -dir;
				}

				if(behaviorTree != null) {
					behaviorTree.FatalTarget = null;
				}

				// 부위 공격이 끝나면 근처의 몬스터들을 밀려나게 합니다.
				int layer = GetHostileLayers();
				// Pushes hostile controllers within 3 units with "Push2", as EndBack_Attack does.
				Collider[] cols = Physics.OverlapSphere(cachedTransform.position, 3f, layer);
				for(int i = 0, end = cols.Length; i < end; ++i) {
					Collider col = cols[i];
					MoveController nextTarget  = col.GetComponent<MoveController>();
					if(nextTarget != null) {
						if(nextTarget == this || nextTarget == partAttackTo)
							continue;

						nextTarget.OnPushed(this, "Push2");
					}
				}

				// Breaks the part and drops the reference before the alive check, so a dead
				// attacker still finishes the break.
				partAttackTo.Broken();
				partAttackTo = null;

				if(!hp.IsAlive) {
					return;
				}

				base.EndPart_Attack();

				enableInput = true;
				behaviorTree.ResumeAI();
			}
		}

		//////////////////////////////////

		#region Camera/Mission/GUI

		public override void ZoomInCamera(float in_speed, float distance, bool focus_player)
		{
			// Zooming needs a camera; without one it is skipped.
			if (cameraMan != null) {
				cameraMan.ZoomIn (in_speed, distance, focus_player);
			}
		}

		public override void ZoomOutCamera(float out_speed)
		{
			// Zoom-out is ignored once the game has ended.
			if(gm.CurProcess == GameMgr.GameProcess.End) {
				return;
			}

			if (cameraMan != null) {
				cameraMan.ZoomOut (out_speed);
			}
		}

		/// <summary>
		/// Makes the player untargetable, resets the camera and plays the success motion except in
		/// the prologue.
		/// </summary>
		public override void OnPlayerSuccess() {
			targetable = false;

			// 카메라를 리셋합니다.
			if(cameraMan != null) {
				cameraMan.Reset(this);
			}

			// 플레이어가 승리 모션을 취합니다.
			// NOTE [Prologue] Prologue 미션 클리어 시 Mission_Success() 에서 Stop() 을 호출하여 Success 동작이 나오지 않습니다. 
			if (prologueMgr == null && characterAnimation != null) {
				characterAnimation.Mission_Success();
			}
		}

		/// <summary>
		/// Makes the player untargetable. A live player in a deathmatch kills itself with Normal
		/// destruction; in other cases it plays the fail motion.
		/// </summary>
		public override void OnPlayerFail() {
			targetable = false;

			if(!hp.IsAlive) {
				return;
			}

			if(characterAnimation == null) {
				return;
			}

			if(GameMgr.game_data != null) {
				switch(GameMgr.game_data.QuestType) {
					case QuestType.deathmatch:	// NOTE 데스매치의 경우 Stop 후 Die 애니메이션을 취하지 않습니다.
						hp.KillMySelf(DestructionType.Normal);
						break;

					default:
						characterAnimation.Mission_Fail();
						break;
				}
			}
			else {
				characterAnimation.Mission_Fail();
			}
		}

		#endregion

		#region Item

		// 아이템 획득 애님.
		public void OnPickupItem()
		{
			// Plays the pooled pickup effect at the "Center" point.
			if(pickupEffectPrefab != null) {
				CreateParticle(pickupEffectPrefab, "Center", true);
			}
		}

		/// <summary>
		/// Adds HP and shows the pickup effect.
		/// </summary>
		public override void OnHPOrbPickup(float add)
		{
			if(hp != null) {
				hp.AddHP(add);
			}

			if(pickupEffectPrefab != null) {
				CreateParticle(pickupEffectPrefab, "Center", true);
			}
		}
		#endregion

		/// <summary>
		/// Only on the "player" layer does this return the four monster layers as a mask. On any
		/// other layer, such as "dead" after being downed, it returns 0, and OverlapSphere with
		/// mask 0 finds nothing.
		/// </summary>
		public override int GetHostileLayers()
		{
			int layer = 0;

			switch(LayerMask.LayerToName(gameObject.layer)) {
				case "player":
					layer = 1 << LayerMask.NameToLayer("nightmare") | 1 << LayerMask.NameToLayer("fallen") | 1 << LayerMask.NameToLayer("giant") | 1 << LayerMask.NameToLayer("fairy");
					break;
				default:
					break;
			}

			return layer;
		}

		#region Scenario

		/// <summary>
		/// Starts a new buff at 1 and increments repeats. The count is a byte, so incrementing past
		/// 255 wraps to 0 in C#'s default unchecked arithmetic. Changes apply at the next
		/// SetAbility.
		/// </summary>
		public void AddBuff(SDataSkill buff)
		{
			byte count = 0;
			if(buffs.TryGetValue(buff, out count)) {
				buffs[buff] = ++count;
			}
			else {
				buffs.Add(buff, ++count);
			}
		}

		#endregion

		/// <summary>
		/// Stores the lists by reference; their contents are read at the next SetAbility.
		/// </summary>
		public void SetData(List<InventoryData> items, List<SDataSkill> skills)
		{
			this.items = items;
			this.skills = skills;
		}

		public void SetWeapon(SDataItem weapon)
		{
			this.weapon = weapon;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Drops the prefab reference after base teardown.
			pickupEffectPrefab = null;
		}

		public override void NotEnoughStamina() {
			// Uses the HUD singleton, not the playerHUD field, to flash the stamina gauge.
			if(PlayerHUD.Instance != null) {
				PlayerHUD.Instance.HighlightST();
			}
		}

		public override void SetAbnormalHPGauge(AbnormalType type) {
			if(playerHUD != null) {
				playerHUD.AbnormalHPGauge(type);
			}
		}

		#region Behavior Control

		// 움직임을 멈춥니다.
		public override void Stop()
		{
			if(characterAnimation != null) {
				characterAnimation.ClearAll();
			}
			if(naviAgent != null && naviAgent.pathStatus == NavMeshPathStatus.PathComplete) {
				Vector3 curPos = cachedTransform.position;
				naviAgent.destination = curPos;
				StopNaviAgent();
				naviAgent.updateRotation = false;
				commandQueue.Clear();
			}
		}

		// 지정된 위치를 바라봅니다.
		public override bool LookTarget()
		{
			if(targetController == null) {
				return false;
			}
			// Full 3D look rotation, so a target at a different height also tilts the player.
			cachedTransform.rotation = Quaternion.LookRotation(targetController.CachedTransform.position - cachedTransform.position);
			return true;
		}

		// 타겟되지 않았을 때, 조작에 의해 임의의 위치로 이동하는 경우 호출됩니다.
		public override void MoveTo(Vector3 pos, Vector2 runAni, float naviSpeed = 1.0f, float CommandSpeed = 1.0f, bool isUpdateRotion = true, Command otherMotion = Command.None)
		{
			if(IsFalling)
				return;

			NaviStart(pos, naviSpeed * moveCapacity, isUpdateRotion);
			SetCommand(Vector3.forward * CommandSpeed, otherMotion, false);
			characterAnimation.runAniTo = runAni;
		}

		// 내비게이션을 이용해 지정 위치로 이동합니다.
		protected override void NaviStart(Vector3 pos, float speed, bool isUpdateRotion)
		{
			// Requires an agent and not falling; enables and resumes it with the given
			// destination, speed and rotation flag.
			if(naviAgent == null) {
				return;
			}

			if(IsFalling)
				return;

			EnableNaviAgent();
			naviAgent.destination = pos;
			naviAgent.speed = speed;
			naviAgent.updateRotation = isUpdateRotion;
			naviAgent.Resume();
		}

		// 임의의 몬스터를 공격합니다.
		public override void Attack(Command[] cmds)
		{
			// The first command runs at once and the rest are queued, ending with −1. Example:
			// {A,B,C} runs A and queues B, C, −1.
			commandQueue.Clear();

			// NOTE cmds[1] 이후에는 Enqueue 하지 않으면 -1 이 되어서 한번만 공격한다.
			if(cmds.Length > 1) {
				for(int i = 1; i < cmds.Length; ++i) {
					commandQueue.Enqueue((int)cmds[i]);
				}
			}
			commandQueue.Enqueue(-1);

			SetCommand(Vector3.zero, cmds[0], false);
		}

		// 몬스터 AI 컨트롤--------------------------------------------------------------

		// 직접 조작이나 오토기어링이 가능하게 하였습니다.
		private void ChangePlayMode(Vector3 move_input, Command cmd, bool is_playerinput)
		{
			// NOTE [Prologue] TIMABLE 조작 이므로 ON/OFF 하지 않습니다.
			if(GameCore.IsInitialized && prologueMgr != null) {
				return;
			}

			// 게임 서스펜드 중일 때에는 매뉴얼로 바뀝니다.
			if(gm.IsSuspend) {
				if(useAI) {
					SetManualPlay();
				}
			}
			// 후잡기, 부위잡기 등을 할 땐 이 로직을 수행하지 않습니다. 패링과 충돌 방지.
			else if(!(IsBackAttacking || IsPartAttacking)) {
				// 스턴 상태에서는 행동이 제한됩니다.
				if(status.IsAbnormalActivate(AbnormalType.Stun)) {
					return;
				}

				if(gm.Auto_Play) {
					// 오토 기어링 중일 때에는 플레이어가 컨트롤을 조작하면 플레이어 제어 모드를 체크합니다.
					if(useAI) {
						// 플레이어가 이동을 시도하거나 스킬 버튼 사용 입력이 발생하면 오토기어링을 끌 수 있습니다.
						if(is_playerinput) {
							// 오토 모드 : 매뉴얼 변경 시 Command Queue 비우기
							if(move_input != Vector3.zero || cmd != Command.None) {
								// The AI's queued commands are dropped so they do not run after
								// the switch.
								commandQueue.Clear();
								SetManualPlay();
							}
						}
					}
					// 플레이어 제어 모드일 때에는 입력을 시도하지 않으면 자동으로 오토기어링 모드로 돌아갑니다.
					else {
						// 플레이어가 아무 조작을 하지 않고 idle 상태이면 좀 기다렸다가 오토 기어링 모드로 전환합니다.
						if(characterAnimation.IsNeutral() && move_input == Vector3.zero) {
							// Starts a 1-second countdown only from 0. Nothing else resets it
							// before a mode switch, so separate idle spells add up until it
							// reaches 0.
							if(waitForPlayerInput == 0f) {
								waitForPlayerInput = 1f;
							}

							if(waitForPlayerInput > 0f) {
								waitForPlayerInput -= Time.deltaTime;
								if(waitForPlayerInput <= 0f) {
									SetAutoPlay();
								}
							}
						}
					}
				}
				// 오토기어링이 꺼져 있을 때는 무조건 플레이어 제어로
				else if(useAI) {
					SetManualPlay();
				}
			}
		}

		/// <summary>
		/// Only for a PlayerAnimation. Turns the AI off: the behavior tree is disabled, navigation
		/// disabled, motion stopped and combat ended. The camera's monster target is cleared and
		/// the camera locked.
		/// </summary>
		private void SetManualPlay()
		{
			PlayerAnimation player_ani = characterAnimation as PlayerAnimation;
			if(player_ani != null) {
				useAI = false;
				waitForPlayerInput = 0f;

				// 플레이어 조작 모드로 바꿉니다.
				player_ani.SetManualPlay();

				// NOTE: 테스트 코드에는 behaviorTree 이 null 일수도..
				if(behaviorTree != null) {
					behaviorTree.pauseBehavior(false);
					behaviorTree.enabled = false;
				}

				DisableNaviAgent();
				Stop();
				EndCombat();

				if(cameraMan != null) {
					cameraMan.ClearTargetMonster(false);
					cameraMan.Lock();
				}
			}
		}

		/// <summary>
		/// Needs a behavior tree and a navigation agent, and does nothing if already in auto mode.
		/// Enables and resumes the tree, enables navigation, starts combat and resets the camera
		/// target as SetManualPlay does.
		/// </summary>
		private void SetAutoPlay()
		{
			// 테스트 코드
			if(behaviorTree == null || naviAgent == null) {
				return;
			}

			if(useAI) {
				return;
			}

			PlayerAnimation player_ani = characterAnimation as PlayerAnimation;
			if(player_ani != null) {
				useAI = true;
				waitForPlayerInput = 0f;

				// 오토기어링 모드로 바꿉니다.
				player_ani.SetAutoPlay();

				// NOTE: 테스트 코드에는..
				if(behaviorTree != null) {
					behaviorTree.enabled = true;
					behaviorTree.resumeBehavior(false);
				}

				EnableNaviAgent();
				StartCombat();

				if(cameraMan != null) {
					cameraMan.ClearTargetMonster(false);
					cameraMan.Lock();
				}
			}
		}

		// TIMABLE 로직용--------------------------------------------------------------
		public void Warp(Transform point)
		{
			// Snaps the point to the ground and warps the agent before setting the transform. The
			// player then idles and the camera re-centers; cameraMan must be set.
			Vector3 pos = Util.GetGroundContact(point.position);
			if(naviAgent != null) {
				naviAgent.Warp(pos);
			}
			cachedTransform.position = pos;
			cachedTransform.rotation = point.rotation;
			characterAnimation.Idle();

			cameraMan.Reset(this);
		}

		#endregion

		public override float GetForce()
		{
			// Force with override_force, split among the team's members. Example: 100 with 2000
			// gives 120; with 3 teammates each gets 40; counts of 1 or less leave it whole.
			float force = ability.Force * (1 + ability.GetSkillValue(SkillType.override_force) * 0.0001f);
			float num =  gm.GetTeamNum(teamType); // 팀별 인원

			if(num > 1) // 0 이 되지 않도록
			{
				return force * (1 / num);
			}
			else
				return force;
		}
		
		/// <summary>
		/// Plays a gesture only for a live, idle player not in a grab; it is sent to peers only
		/// when the animation accepted it.
		/// </summary>
		public void PlayGesture(int gesture_index)
		{
			if(!hp.IsAlive) {
				return;
			}

			// 후잡기, 부위 공격 중에는 플레이어의 제스처를 막습니다.
			if (IsPartAttacking || IsBackAttacking) {
				return;
			}

			if(characterAnimation == null || !characterAnimation.IsNeutral()) {
				return;
			}

			if(characterAnimation.PlayGesture(gesture_index)) {
				// NOTE [NetSync]
				if(PhotonNetwork.connected) {
					this.photonView.RPC("RPC_PlayGesture", PhotonTargets.Others, gesture_index);
				}
			}
		}

		#region SuperCombo

		public override void SetCombo(ComboType combo_type, Command cmd, bool guard_stance)
		{
			// The HUD decides whether the combo counts. On success it marks the super combo,
			// empties the status gauge and records it.
			if(playerHUD != null && playerHUD.OnCombo(combo_type, cmd, guard_stance)) {
				isSuperCombo = true;
				if(status != null) {
					status.ClearSuperComboGauge();
				}

				gm.Recorder.OnSuperCombo();
			}
		}

		public override void ClearCombo()
		{
			// Ends the combo state and tells the HUD it failed.
			isSuperCombo = false;
			if(playerHUD != null) {
				playerHUD.FailCombo();
			}
		}

		public override bool IsSuperCombo()
		{
			return isSuperCombo;
		}

		public override void SetSuperComboGauge(float normalized_gauge, bool is_add)
		{
			if(playerHUD != null) {
				playerHUD.SetComboGauge(normalized_gauge, is_add);

				// NOTE [Prologue]
				if(prologueMgr != null && normalized_gauge == 1f) {
					prologueMgr.OnSuperCombo();
				}
			}
		}
		
		public override void OnChargeSkill(int count)
		{
			if(playerHUD == null) {
				return;
			}

			// −1 cancels the charge, 0 starts it, and any other value is the current charge step.
			switch(count) {
				case -1:
					playerHUD.OnCancelCharge();
					break;

				case 0:
					playerHUD.OnStartCharge();
					break;

				default:
					playerHUD.OnCharging(count);
					break;
			}
		}

		public override void OnFireSkill()
		{
			if(playerHUD == null) {
				return;
			}

			// 발사 이펙트
			playerHUD.OnEndCharge();
		}
		#endregion

		public override int GetWeaponGrade() {
			// Uses the equipped weapon's grade and falls back to the base value without one.
			if(weapon != null) {
				return weapon.Grade;
			}
			return base.GetWeaponGrade();
		}

		public override void UseExtraLife()
		{
			base.UseExtraLife();

			// Tells peers an extra life was used.
			if(PhotonNetwork.connected) {
				photonView.RPC("RPC_UseExtraLife", PhotonTargets.Others);
			}
		}

		#region Network

		/// <summary>
		/// Writes health, stability, the combo flag, then the animator's layer-0 state hash, Speed,
		/// RunAniX and RunAniY, and Stance only with an assault rifle. Items are skipped when their
		/// component is missing or the animator is not initialized, so any reader must follow the
		/// same order and conditions.
		/// </summary>
		public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			if(stream.isWriting) {
				// HP
				if(hp != null) {
					stream.SendNext(hp.health);
				}

				// 스테빌리티
				if(status != null) {
					stream.SendNext(status.stability);
				}

				// 현재 진행 중인 콤보 여부
				stream.SendNext(isSuperCombo);

				// 애니메이터
				if(characterAnimation != null) {
					Animator animator = characterAnimation.animator;
					if(animator != null && animator.isInitialized) {	// 엔진 내부 상태 동기화가 끝난 상태인지 확인하여 언팩킹 에러 방지
						stream.SendNext(animator.GetCurrentAnimatorStateInfo(0).fullPathHash);	// setAnimName
						stream.SendNext(animator.GetFloat("Speed"));	// currentSpeedMove
						stream.SendNext(animator.GetFloat("RunAniX"));	// runAni.x
						stream.SendNext(animator.GetFloat("RunAniY"));	// runAni.y

						if(Weapon_Type == ItemType.assault_rifle) {
							stream.SendNext(animator.GetFloat("Stance"));
						}
					}
				}

			}
		}

		[PunRPC]
		void RPC_AddAffect(PhotonPlayer player, string affect_name, ActionType action_type, Vector3 attack_dir)
		{
			// Resolves the sender's NetPlayerController through TagObject and applies damage built
			// from that player's affect data; anything that fails to resolve is ignored.
			NetPlayerController net_player = player.TagObject as NetPlayerController;
			if(net_player != null) {
				SDataAffect affect_data = net_player.GetAffect(affect_name);
				if(affect_data != null) {
					Affect_Damage damage = new Affect_Damage();
					if(damage != null) {
						damage.Init(net_player, this, action_type, affect_data, attack_dir, true);
						AddAffect(damage);
					}
				}
			}
		}

		[PunRPC]
		public void RPC_OnBack_Hold(PhotonPlayer player, Vector3 pos, Vector3 forward)
		{
			// If the hold is accepted, tells the attacker to start and places this player 1.5
			// units ahead of the given position, facing the given forward. The granted request is
			// cleared in either case.
			MoveController attacker = player.TagObject as MoveController;
			if(attacker != null) {
				if(OnBack_Hold(attacker)) {
					attacker.StartBack_Attack(this);
					cachedTransform.position = pos + forward * 1.5f;
					cachedTransform.forward = forward;
				}
				waitForBackAttack = null;
			}
		}

		[PunRPC]
		void RPC_OnBack_Release()
		{
			// Ends the holder's back attack before releasing this player.
			if(backAttackBy != null) {
				backAttackBy.EndBack_Attack();
			}
			OnBack_Release();
		}

		[PunRPC]
		void RPC_OnPart_Hold(PhotonPlayer player, BodyParts part_type)
		{
			MoveController attacker = player.TagObject as MoveController;
			if(attacker != null) {
				// Looks up the part by type on this player's status and clears the granted request
				// whether or not the hold succeeds.
				BreakablePart breakable_part = status.GetBreakablePart(part_type);
				if(breakable_part != null) {
					OnPart_Hold(attacker, breakable_part);
				}
				waitForPartAttack = null;
			}
		}

		[PunRPC]
		void RPC_CheckIfBackAttack(PhotonPlayer player)
		{
			MoveController attacker = player.TagObject as MoveController;
			if(attacker != null) {
				// 후잡기가 가능한 상태일 때만 허락합니다.
				if(waitForBackAttack == null && !IsBackAttacking && !IsPartAttacking && !tryBackAttack && hp.IsAlive && IsBackAttackable) {
					waitForBackAttack = attacker;
					attacker.photonView.RPC("RPC_AllowBack_Attack", player, photonView.owner);
				}
				else {
					// Wraps null in an array so the RPC receives one null argument instead of a
					// null parameter array.
					attacker.photonView.RPC("RPC_AllowBack_Attack", player, new object[] { null });
				}
			}
		}

		[PunRPC]
		void RPC_AllowBack_Attack(PhotonPlayer player)
		{
			// A null player is a refusal. On a grant, starts the back attack and plays its
			// animation; the pending flag is cleared either way.
			if(player != null) {
				MoveController target = player.TagObject as MoveController;
				if(target != null && StartBack_Attack(target)) {
					characterAnimation.Back_Attack();
				}
			}
			tryBackAttack = false;
		}

		[PunRPC]
		void RPC_CheckIfPartAttack(PhotonPlayer player, BodyParts part_type)
		{
			MoveController attacker = player.TagObject as MoveController;
			if(attacker != null) {
				// 부위 잡기가 가능한 상태일 때만 허락합니다.
				if(waitForPartAttack == null && !IsBackAttacking && !IsPartAttacking) {
					waitForPartAttack = attacker;
					attacker.photonView.RPC("RPC_AllowPart_Attack", player, photonView.owner, part_type);
				}
				else {
					attacker.photonView.RPC("RPC_AllowPart_Attack", player, null, default(BodyParts));
				}
			}
		}

		[PunRPC]
		void RPC_AllowPart_Attack(PhotonPlayer player, BodyParts part_type)
		{
			// On a grant, runs the target's OnPart_Hold locally with this player as attacker; a
			// null player is a refusal and does nothing.
			if(player != null) {
				MoveController target = player.TagObject as MoveController;
				if(target != null) {
					BreakablePart breakable_part = target.Status.GetBreakablePart(part_type);
					if(breakable_part != null) {
						target.OnPart_Hold(this, breakable_part);
					}
				}
			}
		}
		#endregion
	}
}
