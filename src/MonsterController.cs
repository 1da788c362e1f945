//--------------------------------------------------------------------------
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{

/// <summary>
/// RequireComponent makes Unity add Status, HP and CharacterController alongside this component,
/// which the code below reads as status, hp and characterController. Each monster takes its stats,
/// tribe, actions and resistances from the SDataMonster row whose key is monsterIndex.
/// </summary>
[RequireComponent(typeof(Status))]
[RequireComponent(typeof(HP))]
[RequireComponent(typeof(CharacterController))]
public class MonsterController : AIController
{
	//------------------------------------------------
	// monster index
	protected int monsterIndex = 0;
	/// <summary>
	/// Zero means no data row is assigned: OnSpawned skips Reset when the index is 0 or less,
	/// OnDespawned sets it back to 0, and OnDie records kills only when it is above 0.
	/// </summary>
	public int MonsterIndex
	{
		set
		{
			monsterIndex = value;
		}
		get
		{
			return monsterIndex;
		}
	}

	//------------------------------------------------
	// tribe
	protected Tribe tribe = Tribe.None;
	/// <summary>
	/// Read-only. SetAbility copies it from the data row, and that same row also decides the
	/// collision layer.
	/// </summary>
	public Tribe Tribe
	{
		get
		{
			return tribe;
		}
	}

	//------------------------------------------------
	// normal map
	public string normalTextureName = string.Empty;
	/// <summary>
	/// Per-object copy of the first skinned mesh's shared material, with the normal map added.
	/// LoadAdditionalData creates it once and OnDestroy destroys it.
	/// </summary>
	private Material material_Instance = null;

	//------------------------------------------------
	// 중점
	protected Transform center = null;
	public Transform Center
	{
		get
		{
			return center;
		}
	}

	/// <summary>
	/// Non-null only when the game manager is a PrologueMgr. In that case targetability comes from
	/// the prologue manager and OnDie skips quest records.
	/// </summary>
	protected PrologueMgr prologueMgr = null;

	//------------------------------------------------

	protected override void Awake()
	{
		Init();

		// The `as` cast gives null for any other manager type, so prologueMgr also works as the
		// prologue flag.
		prologueMgr = gm as PrologueMgr;
	}

	/// <summary>
	/// Left empty so that the base Start logic does not run for monsters.
	/// </summary>
	protected override void Start()
	{
	}

	protected override void Init()
	{
		base.Init();
		
    	if( characterController != null )
    	{
    		// Limits how tall a step the controller climbs on its own while Move is applied in
    		// Update.
    		characterController.stepOffset = 0.1f;
    	}
	}

	//------------------------------------------------

	public override void Reset()
	{
		// The "Center" child is searched for once and then cached, so later spawns of a pooled
		// object reuse it.
		EnableNaviAgent();

		if (center == null)
		{
			center = Util.FindRecursively(cachedTransform, "Center");
		}

		gameObject.tag = "Monster";

		base.Reset();

		if (gm != null)
		{
			if (teamType == TeamType.Team1)
			{
				// Team1 monsters join the manager's player list and any other team joins the enemy
				// list. OnDespawned removes them using the same test, so teamType must not change
				// between the two calls.
				gm.RegisterPlayer(this);
			}
			else
			{
				gm.RegisterEnemy(this);
			}
		}
	}

	public override void LoadAdditionalData()
	{
		base.LoadAdditionalData();

		// 법선 매핑
		if (GameCore.UseNormal)
		{
			if (material_Instance == null)
			{
				if (normalTextureName != string.Empty)
				{
					// Passing true includes inactive children, so hidden meshes also get the new
					// material.
					SkinnedMeshRenderer[] list_mesh = GetComponentsInChildren<SkinnedMeshRenderer>(true);

					SkinnedMeshRenderer renderer = list_mesh[0];
					Material material = renderer.sharedMaterial;

					// The copy keeps the normal-map change off the shared asset that other
					// monsters using the same material still render with.
					material_Instance = new Material(material);

					// 법선 매핑 텍스처 설정
					material_Instance.SetTexture("_BumpMap", ResourcesMgr.LoadResource("Monster/Textures/" + normalTextureName) as Texture2D);

					// 인스턴스 거쳐서 정의한 material 적용하기
					foreach (SkinnedMeshRenderer mesh in list_mesh)
					{
						// Every skinned mesh is given the one shared instance rather than a copy
						// of its own.
						mesh.material = material_Instance;
					}
				}
			}
		}
	}

	protected override void SetSkinMaterial()
	{
		if (gm == null)
		{
			return;
		}

		// The colors and intensity come from the game manager, so all monsters in a scene are
		// tinted alike.
		GameMgr.SkinMaterial skinMaterial = gm.monsterMaterial;

		Renderer[] list_renderer = GetComponentsInChildren<Renderer>();
		for (int i = 0, count = list_renderer.Length; i < count; ++i)
		{
			Renderer renderer = list_renderer[i];
			// Disabled renderers keep whatever material values they already have.
			if (!renderer.enabled)
			{
				continue;
			}

			// Unity's renderer.material gives this renderer its own material copy. Each property
			// is checked first because different shaders expose different properties.
			if (renderer.material.HasProperty("_Color"))
			{
				renderer.material.SetColor("_Color", skinMaterial.mainColor);
			}
			if (renderer.material.HasProperty("_SpecColor"))
			{
				renderer.material.SetColor("_SpecColor", skinMaterial.specularColor);
			}

			if (renderer.material.HasProperty("_ReflectColor"))
			{
				renderer.material.SetColor("_ReflectColor", skinMaterial.reflectionColor);
			}

			if (renderer.material.HasProperty("_Shininess"))
			{
				renderer.material.SetFloat("_Shininess", skinMaterial.shininess);
			}

			if (renderer.material.HasProperty("_Intensity"))
			{
				// When scene lighting is in use the shared intensity applies; otherwise the
				// manager's separate no-light value is used.
				renderer.material.SetFloat("_Intensity", (GameCore.UseLight ? skinMaterial.intensity : gm.monsterIntensity_NoLight));
			}
		}
	}

	public override void OnSpawned()
	{
		// A pooled object must have its MonsterIndex set before it spawns, or it is not reset at
		// all.
		if (monsterIndex <= 0)
		{
			return;
		}

		Reset();
	}

	public override void OnDespawned()
	{
		if (gm != null)
		{
			if (teamType == TeamType.Team1)
			{
				gm.RemovePlayer(this);
			}
			else
			{
				gm.RemoveEnemy(this);
			}
		}

		if (playerHUD != null)
		{
			playerHUD.RemoveHP(this);
		}

		Stop();
		EndCombat();

		ClearTargetController();

		if (behaviorTree != null)
		{
			behaviorTree.pauseBehavior(false);
		}

		// Clearing patrolPoints and the index leaves the object unassigned until it is spawned
		// again with a new index.
		patrolPoints = null;

		monsterIndex = 0;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unregistering from the manager and the HUD also happens on destroy, not only when the
		// pool despawns the object.
		OnDespawned();

		if (GameCore.UseNormal)
		{
			if (material_Instance != null)
			{
				if (normalTextureName != string.Empty)
				{
					// The material is emptied and destroyed, and then the texture is unloaded
					// using the same path it was loaded from.
					material_Instance.shader = null;
					material_Instance.mainTexture = null;

					Destroy(material_Instance);

					ResourcesMgr.UnLoadResource("Monster/Textures/" + normalTextureName);

					// 해제
					SkinnedMeshRenderer[] list_mesh = GetComponentsInChildren<SkinnedMeshRenderer>(true);
					foreach (SkinnedMeshRenderer mesh in list_mesh)
					{
						// Meshes drop their reference to the destroyed instance.
						mesh.material = null;
					}
				}

				material_Instance = null;
			}
		}
	}


	//------------------------------------------------

	protected override void SetAbility()
	{
		base.SetAbility();

		// monster data
		SDataMonster dataMonster = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
		// If no row matches, the values set by the base class stay as they are.
		if (dataMonster != null)
		{
			// Monsters built from data are set to TeamType.None, which is the team OnDie checks
			// before recording a kill.
			this.teamType = TeamType.None;
			this.level = dataMonster.Level;

			tribe = dataMonster.Tribe;

			// Tribes not listed here keep their current layer. GetHostileLayers reads this layer's
			// name back to pick enemies.
			switch (dataMonster.Tribe)
			{
				case Tribe.Nightmare:
					{
						this.gameObject.layer = LayerMask.NameToLayer("nightmare");
					}
					break;

				case Tribe.Fallen:
					{
						this.gameObject.layer = LayerMask.NameToLayer("fallen");
					}
					break;

				case Tribe.Giant:
					{
						this.gameObject.layer = LayerMask.NameToLayer("giant");
					}
					break;

				case Tribe.Fairy:
					{
						this.gameObject.layer = LayerMask.NameToLayer("fairy");
					}
					break;
			}

			// 타입
			elementType = dataMonster.ElementType;
			abnormalType = dataMonster.AbnormalType;

			guardLevel = dataMonster.GuardLevel;

			backAttackable = dataMonster.BackAttackable;

			// 몬스터 ID에 해당하는 능력치 설정
			ability.Init(dataMonster.Ability);

			// 체력 설정
			if (hp != null)
			{
				hp.maxHealth = dataMonster.MaxHP;
				hp.Reset();
			}

			// 상태 설정
			if (status != null)
			{
				status.MaxGroggy = dataMonster.GroggyResist;
				status.MaxStability = ability.Stability;
				// DecStability is in parts of ten thousand of max health. Example: maxHealth 1000
				// and DecStability 500 give 1000 * 0.05 = 50 per second.
				status.MaxDecStabilityPerSec = hp.maxHealth * ((float)ability.DecStability / 10000.0f);

				status.SetGroggyAffect(GetAffect(dataMonster.GroggyAffect));

				// An abnormal is configured only if Status holds an entry for that type.
				Abnormal stun = status.GetAbnormal(AbnormalType.Stun);
				if (stun != null)
				{
					stun.maxValue = dataMonster.StunResist;
					stun.SetAffectData(GetAffect(dataMonster.StunAffect));
				}

				Abnormal weak = status.GetAbnormal(AbnormalType.Weak);
				if (weak != null)
				{
					weak.maxValue = dataMonster.WeakResist;
					weak.SetAffectData(GetAffect(dataMonster.WeakAffect));
				}

				Abnormal poison = status.GetAbnormal(AbnormalType.Poison);
				if (poison != null)
				{
					poison.maxValue = dataMonster.PoisonResist;
					poison.SetAffectData(GetAffect(dataMonster.PoisonAffect));
				}

				Abnormal explosion = status.GetAbnormal(AbnormalType.Explosion);
				if (explosion != null)
				{
					explosion.maxValue = dataMonster.ExplosionResist;
					explosion.SetAffectData(GetAffect(dataMonster.ExplosionAffect));
				}

				// The reset runs after all maxima are set, so current values start from the new
				// limits.
				status.Reset();
			}
		}
	}

	protected override void SetActionDatas()
	{
		base.SetActionDatas();

		SDataMonster dataMonster = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
		if (dataMonster != null)
		{
			// 몹 액션들 설정
			string name = dataMonster.Name;

			// Actions are looked up by the monster's Name, not by its index.
			List<SDataAction> list = SystemDataMgr.Instance.MonsterActionMgr.Find(name);
			if (list != null)
			{
				for (int i = 0, count = list.Count; i < count; ++i)
				{
					SDataAction action = list[i];

					// Entries already in actionDatas keep their place, so the first action with a
					// given name wins over later duplicates.
					if (!actionDatas.ContainsKey(action.Name))
					{
						action.Init(this);
						actionDatas.Add(action.Name, action);
					}
				}
			}
		}

		// Runs after the actions are registered, whether or not a data row was found.
		SetAffects();
	}

	//------------------------------------------------

	protected override void Update()
	{
		base.Update();

		if( !hp.IsAlive )
		{
			return;
		}

		// 캐릭터 컨트롤러가 있을시
		if (characterController != null)
		{
    		// speed is the current velocity. It is zeroed during part or back attacks, while
    		// groggy, or while the animation is paused.
    		Vector3 moveSpeed = speed;

    		if (IsPartAttacking || IsBackAttacking)
    		{
    			moveSpeed = Vector3.zero;
    		}

			if (status.IsGroggy)
			{
				moveSpeed = Vector3.zero;
			}

			if (characterAnimation.IsPause())
			{
				moveSpeed = Vector3.zero;
			}

	    	if (moveSpeed != Vector3.zero || IsFalling)
	    	{
	    		// Gravity of 9.8 is subtracted each frame without building up speed. Example:
	    		// speed (0,0,2) at a deltaTime of 0.02 moves the monster 0.04 forward and 0.196
	    		// down. Standing still without falling skips Move entirely.
	    		moveSpeed.y -= 9.8f;
				characterController.Move(moveSpeed * Time.deltaTime);
	    	}
	    }
	}

	//------------------------------------------------

	protected override void CheckGround()
	{
		base.CheckGround();

		// 낙하 과정에서만
		if (IsFalling)
		{
			// 계속 하강중
			float height = startFallingPoint.y - cachedTransform.position.y;
			// The drop is measured from where the fall started. Example: starting at y 5 and now
			// at y 3.5 gives a height of 1.5, which adds fall damage and records a fall kill.
			if (height > 1.0f)
			{
				AddAffect(FallDamage());

				// 낙하 기록
				if (gm != null)
				{
					gm.Recorder.OnFallKill();
				}
			}
		}
	}

	protected override void StopFall()
	{
		base.StopFall();

		if (characterAnimation != null)
		{
			// Landing returns the monster to idle and lets the behavior tree run again.
			characterAnimation.Idle();
		}

		// 재개
		if (behaviorTree != null)
		{
			behaviorTree.resumeBehavior(false);
		}
	}

	//------------------------------------------------

	public override bool IsTargetable()
	{
		// 인식 거리가 0이면 타겟 될수 없다
		if (DetectDistance == 0)
		{
			// A detect distance of 0 marks a watch monster. It cannot be targeted, and OnDamage
			// starts combat when one is hit.
			return false;
		}

		if (prologueMgr != null)
		{
			return prologueMgr.IsTargetable();
		}

		return base.IsTargetable();
	}

	//-------------------------------------------
	// 타겟 바라보기

	public override bool LookTarget()
	{
		// 타겟 없음
		if (targetController == null)
		{
			return false;
		}

		// 타겟을 향해 돌림
		cachedTransform.rotation = Quaternion.LookRotation(targetController.CachedTransform.position - cachedTransform.position);

		return true;
	}

	//---------------------------------------------------
	// 이동

	public override void MoveTo(Vector3 pos, Vector2 runAni, float naviSpeed = 1, float CommandSpeed = 1, bool isUpdateRotion = true, Command otherMotion = Command.None)
	{
		// The navigation speed is scaled by moveCapacity. The animation receives a forward command
		// scaled by CommandSpeed.
		NaviStart(pos, naviSpeed * moveCapacity, isUpdateRotion);
		SetCommand(Vector3.forward * CommandSpeed, otherMotion, false);
		characterAnimation.runAniTo = runAni;
	}

	//---------------------------------------------------
	// 공격

	public override void Attack(Command[] cmds)
	{
		// 대기중인 공용 액션 처리를 Clear
		commandQueue.Clear();

		// 1번 인덱스 부터 -1번까지 큐에 넣음
		if (cmds.Length > 1)
		{
    		// Only cmds[0] runs now. The rest are queued as ints, followed by a -1 end marker.
    		// Example: [Attack1, Skill2, Skill3] runs Attack1 and queues Skill2, Skill3, -1.
    		for (int i=1; i<cmds.Length; ++i)
    		{
    			commandQueue.Enqueue( (int)cmds[i] );
    		}
	    }

    	// -1 enqueue
    	commandQueue.Enqueue(-1);

    	// 0번 인덱스로만 액션 수행
    	SetCommand(Vector3.zero, cmds[0], false);
	}

	//------------------------------------------------
	// 네비게이션 동작
	protected override void NaviStart(Vector3 pos, float speed, bool isUpdateRotion)
	{
		// 기본 Enemy는 네비게이션 컴포넌트가 없을수도..
		if (naviAgent == null)
		{
			// Without a NavMeshAgent the call does nothing, so MoveTo moves the monster only
			// through its animation command.
			return;
		}

		EnableNaviAgent();

		naviAgent.destination = pos;
		naviAgent.speed = speed;

		// 회전 여부
		naviAgent.updateRotation = isUpdateRotion;

		// Resume restarts an agent that StopNaviAgent has halted.
		naviAgent.Resume();
	}

	//------------------------------------------------

	public override void Stop()
	{
		// 애니메이션 회전값 초기화
		cachedTransform.GetChild(0).localRotation = Quaternion.identity;

		// 애니메이션 초기화
		if (characterAnimation != null)
		{
			characterAnimation.ClearAll();
		}

		// 목표지점이  0이 아닌 경우만
		if (naviAgent == null || naviAgent.pathStatus != NavMeshPathStatus.PathComplete)
		{
			// Without an agent or a complete path, the method stops here and the command queue is
			// left as it is.
			return;
		}

		// 이동 정지
		Vector3 stopPos = cachedTransform.position;
		// Setting the destination to the current position drops the remaining path before the
		// agent stops.
		naviAgent.destination = stopPos;

		StopNaviAgent();

		naviAgent.updateRotation = false;

		// 명령 클리어
		commandQueue.Clear();
	}

	//------------------------------------------------
	// 순간이동
	public override void Teleport(float max_angle, float distance)
	{
		if (targetController == null)
		{
			return;
		}

		Vector3 look_dir = targetController.CachedTransform.forward;
		// 음수일 경우 플레이어 뒤쪽
		if (max_angle < 0)
		{
			// A negative max_angle chooses a spot behind the target. Its absolute value is then
			// used as the search angle.
			look_dir = -look_dir;
		}

		// 갈수 있는 위치를 선택한다
		Vector3 cur_pos = targetController.CachedTransform.position;
		// The monster's own radius is taken off the distance. A zero vector from the search is
		// treated as "no spot found".
		Vector3 mov_pos = Util.GetMovablePoint(cur_pos, look_dir, Mathf.Abs(max_angle), 10.0f, distance - GetRadius());
		if (mov_pos != Vector3.zero)
		{
			// 네비게이션 컴포넌트가 있으면 워프 시킨다
			if (naviAgent != null)
			{
				// Warp keeps the agent's internal position in line with the transform that is set
				// next.
				naviAgent.Warp(mov_pos);
			}

			// 일단 이동 시킴(테스트 코드)
			cachedTransform.position = mov_pos;
			// After the jump the monster faces its target.
			cachedTransform.forward = targetController.CachedTransform.position - cachedTransform.position;
		}
	}

	//---------------------------------------------------
	// 액션 설정

	public override void SetCommand(Vector3 move_input, Command cmd, bool is_playerinput)
	{
		// Commands are ignored while back-attacking or dead.
		if( IsBackAttacking )
		{
			return;
		}

		if( !hp.IsAlive )
		{
			return;
		}

		// 캐릭터 애니메이션에 명령을 내림
		characterAnimation.SetCommand(move_input, cmd);

		switch (cmd)
		{
			// 스킬처럼 유도탄을 발사
			// 공격이 타겟에게 날라가는 경우
			case Command.Attack1:
			case Command.Attack2:
			case Command.Skill1:
			case Command.Skill2:
			case Command.Skill3:
			case Command.Skill4:
			case Command.Skill5:
			case Command.Skill6:
				// Attacks and skills warn the target in advance, so it can react.
				if (targetController != null)
				{
					targetController.WarnAttack(this, cmd);
				}
				break;
		}
	}

	//--------------------------------------------------
	// Affect

	public override SDataAffect GetAffect(string name)
	{
		return SystemDataMgr.Instance.MonsterAffectMgr.Find(name);
	}

	//--------------------------------------------------
	// Hit

	public override int TryGuard(Vector3 attack_dir)
	{
		// Vector3.Angle returns 0 to 180. Example: with guardAngle 120, an attack aimed along the
		// monster's facing gives 0 and is not guarded, while a head-on attack gives 180 and
		// returns guardLevel.
		if (characterAnimation != null && characterAnimation.IsGuarding())
		{
			if (attack_dir != Vector3.zero)
			{
				float angle = Vector3.Angle(attack_dir, cachedTransform.forward);
				if (Mathf.Abs(angle) > guardAngle)
				{
					return guardLevel;
				}
			}
		}

		return 0;
	}

	public override void OnDamage(Affect_Damage affect)
	{
		// While this monster is back-attacking something, it takes no damage. While it is being
		// back-attacked, only backAttackBy can damage it.
		if (backAttackTo != null)
		{
			return;
		}

		// 지정된 사람만 백어택 가능
		if (backAttackBy != null)
		{
			if (affect.Creator != backAttackBy)
			{
				return;
			}
		}

		// 무적상태면 아무일도 없음
		if (characterAnimation.IsUntouchable())
		{
			return;
		}

		// 감지 범위가 0이면 공격받을 때 전투 시작
		if (DetectDistance == 0)
		{
			StartCombat();
		}

		if (affect.Creator != null)
		{
			affect.Creator.OnHit(affect);
		}

		if (hp != null)
		{
			// HP takes the damage before the spawner hears the new normalized HP.
			hp.OnDamage(affect, gm.IsSuspend);
		}

		if (spawner != null)
		{
			spawner.OnDamage(hp.NormalizedHP);
		}

		if( !hp.IsAlive )
		{
			return;
		}

		if (status != null)
		{
			status.OnDamage(affect);

			// Hit reactions happen only when not groggy. A hit step above 1 or an explosion stops
			// navigation and informs the behavior tree.
			if (!status.IsGroggy)
			{
				int step = status.GetHitStep(affect);
				characterAnimation.Hit(affect, step, (backAttackBy != null));

				// 강도가 높으면 밀리도록
				if (step > 1 || affect.GetAffectType() == AffectType.Explosion)
				{
					DisableNaviAgent();
	
					if (behaviorTree != null)
					{
						behaviorTree.OnDamage(affect);
					}
				}
			}
		}

		// hp bar
		if (playerHUD != null)
		{
			// 공격일 경우만 표시
			if (affect.GetPhysicalDamage() > 0)
			{
				// The HUD bar updates only for hits with physical damage.
				playerHUD.UpdateHP(this, affect, Ability);
			}
		}
	}

	public override void Encounter()
	{
		base.Encounter();

		characterAnimation.Encounter();

		if (behaviorTree != null)
		{
			behaviorTree.OnEncounter();
		}
	}

	//--------------------------------------------------

	public override void Wait()
	{
		characterAnimation.WaitMotion();

		if (behaviorTree != null)
		{
			behaviorTree.OnWaitStart();
		}
	}

	//--------------------------------------------------

	public override void Patrol(GameObject[] patrol_points)
	{
		// The points are only stored here. OnDespawned clears them.
		patrolPoints = patrol_points;
	}

	//--------------------------------------------------
	// Stun

	public override void MakeStun(float hold_time)
	{
		if( !hp.IsAlive )
		{
			return;
		}

		// Queued animation actions are cleared before the stun animation starts.
		ClearAniActions();

		characterAnimation.Stun();

		if (behaviorTree != null)
		{
			behaviorTree.OnStun(hold_time);
		}
	}

	public override void ReleaseStun()
	{
		characterAnimation.ReleaseStun();
	}

	//--------------------------------------------------
	// Death

	public override void OnDie(Affect_Damage affect)
	{
		// 튜토리얼이 아니라면 기록 삽입
		if (prologueMgr == null)
		{
			if (!gm.IsSuspend)
			{
				// 감시 몬스터일 경우
				if (detectDistance == 0)
				{
					// Records are skipped in the prologue and while the game manager is suspended.
					// Killing a watch monster sets quest 2.
					gm.Recorder.SetQuest(2);
				}

				// 백어택이 아닌 공격으로 최대 체력의 3배를 넘는 피해를 준 경우
				PlayerController player = affect.Creator as PlayerController;
				if (player != null)
				{
					// Example: with maxHealth 1000, a non-back player hit of 3001 sets quest 3.
					if ((affect.GetActionType() != ActionType.Back) && (affect.GetPhysicalDamage() > (hp.maxHealth * 3)))
					{
						gm.Recorder.SetQuest(3);
					}
				}
			}
		}

		base.OnDie(affect);

		// 리스폰
		if (spawner != null)
		{
			// 살인마에 의한 사망시
			if (affect is Affect_KillMySelf)
			{
				// A self-kill tells the spawner OnDie. Any other death calls OnSpawnedDie.
				spawner.OnDie();
			}
			else
			{
				spawner.OnSpawnedDie();
			}
		}

		// hp bar remove
		if (playerHUD != null)
		{
			playerHUD.RemoveHP(this);
		}

		// 살인마에 의한 사망시에는 출력하지 않음
		if (!(affect is Affect_KillMySelf))
		{
			if (gm != null)
			{
				// Only data monsters with an index count as kills. The server is told only when
				// the local player dealt the final blow.
				if (teamType == TeamType.None && monsterIndex > 0)
				{
					gm.Recorder.AddKillMonster(monsterIndex);

					// 내가 죽인 경우 몬스터 죽음 등록
					if (affect.Creator == gm.LocalPlayer)
					{
						GameCore.Send_KillMonster(monsterIndex);
					}
				}

				if (affect.Creator is BombController)
				{
					gm.Recorder.OnDrumKill();
				}
			}

			ShakeCameraOnDie(affect);
		}
	}

	//----------------------------------
	// 플레이어에게 죽었을 경우 카메라를 진동시킴

	protected void ShakeCameraOnDie(Affect_Damage affect)
	{
		if (affect.Creator != null && affect.Creator.CompareTag("Player"))
		{
			// Destruction types not listed keep a shake of 0.
			float shake = 0.0f;

			switch (affect.GetDestructionType())
			{
			case DestructionType.None:
			case DestructionType.Normal:
			case DestructionType.Slash:
				shake = 0.2f;
				break;

			case DestructionType.Cut:
				shake = 0.3f;
				break;

			case DestructionType.Blast:
				shake = 0.5f;
				break;
			}

			Util.ShakeCamera(shake); // shake!
		}
	}

	protected override void OnEnd()
	{
		// 몬스터의 태그 복구
		gameObject.tag = "Monster";

		base.OnEnd();
	}

	//----------------------------------
	// 플레이어를 죽인 경우

	public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
	{
		// 적 몬스터일 경우
		if (teamType != TeamType.Team1)
		{
			// 내가 Player 캐릭터일 경우 SendKillPlayer 메세지 보내야 됨
			if (player != null)
			{
				// to localplayer monster name
				GameCore.Send_PlayerDie(monsterIndex.ToString());
			}
		}
	}

	//--------------------------------
	// sleep 상태에서 깨운다
	public override void WakeUp()
	{
		// Queued animation actions are cleared before the wake-up animation starts.
		ClearAniActions();

		characterAnimation.WakeUp();
	}

	//------------------------------
	// 백어택 대상일 경우
	protected override bool OnBack_Hold(MoveController attacker)
	{
		if (base.OnBack_Hold(attacker))
		{
			characterAnimation.Back_Hold();

			// 행동 트리에 조작 넣기
			if (behaviorTree != null)
			{
				behaviorTree.OnBack_Hold();
			}

			// 서버에 알림
			GameCore.Send_BackAttack(monsterIndex);

			return true;
		}

		return false;
	}

	//------------------------------
	// 백어택 스크립트 해제
	protected override void OnBack_Release()
	{
		base.OnBack_Release();

		// A monster that died during the hold does not resume its behavior tree.
		if( !hp.IsAlive )
		{
			return;
		}

		// 행동 트리에 조작 넣기
		if (behaviorTree != null)
		{
			behaviorTree.OnBack_Release();
		}
	}

	//------------------------------
	// 플레이어 승리
	// 몬스터가 사망한다
	public override void OnPlayerSuccess()
	{
		if (hp != null)
		{
			// A player win kills the monster through HP, so the usual death path runs.
			hp.KillMySelf(DestructionType.Normal);
		}
	}

	//------------------------------
	// 충돌 설정
	public override void SetCollider(bool enable)
	{
		if (gm == null)
		{
			return;
		}

		PlayerController localPlayer = gm.LocalPlayer;
		if (localPlayer != null && localPlayer.gameObject.activeSelf && gameObject.activeSelf)
		{
			// Passing !enable means enable false makes the two controllers pass through each
			// other. The call is made only when both objects are active.
			Physics.IgnoreCollision(localPlayer.CharacterController, characterController, !enable);
		}
	}

	//------------------------------
	// 적으로 간주되는 레이어
	public override int GetHostileLayers()
	{
		int layers = 0;

		switch (LayerMask.LayerToName(gameObject.layer))
		{
			// nightmare tribe라면
			case "nightmare":
				// Each tribe treats the player and the other three tribes as hostile. Example: a
				// fallen monster gets the player, nightmare, giant and fairy bits. Any other layer
				// name returns 0.
				layers = 1 << LayerMask.NameToLayer("player") | 1 << LayerMask.NameToLayer("fallen") | 1 << LayerMask.NameToLayer("giant") | 1 << LayerMask.NameToLayer("fairy");
				break;

			// fallen tribe라면
			case "fallen":
				layers = 1 << LayerMask.NameToLayer("player") | 1 << LayerMask.NameToLayer("nightmare") | 1 << LayerMask.NameToLayer("giant") | 1 << LayerMask.NameToLayer("fairy");
				break;

			// giant tribe라면
			case "giant":
				layers = 1 << LayerMask.NameToLayer("player") | 1 << LayerMask.NameToLayer("nightmare") | 1 << LayerMask.NameToLayer("fallen") | 1 << LayerMask.NameToLayer("fairy");
				break;

			// fairy tribe라면
			case "fairy":
				layers = 1 << LayerMask.NameToLayer("player") | 1 << LayerMask.NameToLayer("nightmare") | 1 << LayerMask.NameToLayer("fallen") | 1 << LayerMask.NameToLayer("giant");
				break;
		}

		return layers;
	}

	//---------------------------------------------------
	// HP 게이지 설정

	public override void SetAbnormalHPGauge(AbnormalType type)
	{
		if (playerHUD != null)
		{
			playerHUD.AbnormalMonsterHPGauge(this, type);
		}
	}

	//--------------------------------------
	// 타격력

	public override float GetForce()
	{
		// Force is taken straight from the ability values that SetAbility loaded.
		return ability.Force;
	}
}

}
