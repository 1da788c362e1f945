/*
 * Drives a companion character built from another player's equipped items, on the Blue team or an
 * opposing one. SetCharacterInfo stores identity, level and items and picks the first
 * weapon-category item; SetAbility, also reached through ResetAbility, then derives stats from
 * items, buffs and per-level player data and pushes them into health, stamina, status and
 * movement. Team decides the layer and tribe, and many handlers branch on whether teamType is
 * Blue. A fatal hit turns death into a groggy capture; OnPart_Release or ReleaseGroggy later
 * finishes it through OnDie with a built damage affect, while back and fatal part attacks hold the
 * behavior tree AI until they end.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// Unity adds these components when the script is attached, so the
	/// GetComponent&lt;Stamina&gt;() call in Init can find one.
	/// </summary>
	[RequireComponent(typeof(HP))]
	[RequireComponent(typeof(CharacterController))]
	[RequireComponent(typeof(Stamina))]
	[RequireComponent(typeof(Status))]
	public class ComradeController : MonsterController 
	{
		/// <summary>
		/// Particle played on HP orb pickup; when set, LoadAdditionalData registers it with the
		/// particle pool.
		/// </summary>
		public Transform pickupEffectPrefab;
		public int defenseLevel = 4;

		/// <summary>
		/// The first item in equippedItems whose category is Weapon, chosen in SetCharacterInfo. It
		/// stays null when there is none, which makes SetActionDatas return early and Weapon_Type
		/// report None.
		/// </summary>
		SDataItem weapon;
		/// <summary>
		/// The list given to SetCharacterInfo, kept by reference; SetAbility does nothing while it
		/// is null.
		/// </summary>
		List<InventoryData> equippedItems;
		public ItemType Weapon_Type 
		{
			get { return (null != weapon) ? weapon.Type : ItemType.None; }
		}
		public List<InventoryData> EquippedItems
		{
			get { return equippedItems; }
		}

		/// <summary>
		/// Filled by AddBuff. SetAbility applies each buff, Reset shows their effects, and OnDie
		/// stops and clears them.
		/// </summary>
		List<Buff> buffs = new List<Buff>();
		public List<Buff> Buffs 
		{
			get { return buffs; }
		}

		
		/// <summary>
		/// Zero until SetCharacterInfo sets it. OnSpawned forces it to 1 under a prologue, and a
		/// value of zero or less stops a non-Blue comrade from resetting once GameCore is
		/// initialized.
		/// </summary>
		long comrade_sn = 0;
		public long Comrade_Sn
		{
			get { return comrade_sn; }
		}

		string comrade_name = string.Empty;
		public string Comrade_Name
		{
			get { return comrade_name; }
		}

		int emblem = 0;
		public int Emblem 
		{
			get { return emblem; }
		}

		string guild = string.Empty;
		public string Guild 
		{
			get { return guild; }
		}

		/// <summary>
		/// HP-recover affect looked up in SetAbility. RecoverHP and OnPart_Release reuse it and
		/// overwrite its AttackRate on each use.
		/// </summary>
		SDataAffect hpRecover = null;

		#region Init
		protected override void Init()
		{
			base.Init();

			// Cached here because SetAbility only sets stamina values when this is non-null.
			stamina = GetComponent<Stamina>();
			moveCapacity = 1.0f;
		}

		public override void LoadAdditionalData()
		{
			if(null != weapon)
			{
				// Sets the element before the base call runs; SetAbility sets it again along with
				// the abnormal type and guard level.
				elementType = weapon.Ability.ElementType;
			}

			if(null != pickupEffectPrefab)
			{
				Pools.AddToParticlePool(this, pickupEffectPrefab.gameObject);
			}

			base.LoadAdditionalData();	
		}
		#endregion

		public override void Reset()
		{
			base.Reset();

			monsterIndex = 0;


			int buffsCount = buffs.Count;
			for(int i = 0; i < buffsCount; ++i)
			{
				// Buffs survive Reset, so their effects are shown again on every reset.
				buffs[i].ShowEffect();
			}

			BreakablePart[] breakPartAll = GetComponentsInChildren<BreakablePart>();
			int arrSize = breakPartAll.Length;
			for(int i = 0; i < arrSize; i++)
			{
				// Every child BreakablePart of a comrade is made unbreakable on each reset.
				breakPartAll[i].neverBreak = true;
			}
		}

		public void ResetAbility()
		{
			// Public wrapper so outside code can rerun the protected SetAbility.
			SetAbility();
		}


		#region Update
		protected override void Update()
		{
			base.Update();

			// A dead but groggy comrade retries its pending groggy affects each frame. The loop
			// walks a copy of holdingAffects, so it is unaffected if RemoveAffect alters that
			// list.
			if(false == hp.IsAlive
				&& status.IsGroggy)
			{
				List<Affect> remove_affects = new List<Affect>(holdingAffects);
				int arrSize2 = remove_affects.Count;
				for(int i = 0; i < arrSize2; i++)
				{
					Affect affect = remove_affects[i];
					if(affect is Affect_Groggy)
					{
						// True from Apply removes the affect; false leaves it to be retried next
						// frame.
						bool ret = affect.Apply();
						if(ret)
						{
							RemoveAffect(affect);
						}
					}
				}
			}
		}
		#endregion



		public void AddBuff(SDataSkill data)
		{
			var buff = new Buff();
			// The comrade is both creator and target. AddBuff only stores the buff; SetAbility is
			// where Apply is called on every stored buff.
			buff.Init(this, this, data);

			buffs.Add(buff);
		}


		protected override void SetAbility()
		{
			// Nothing is derived until SetCharacterInfo has supplied a non-null item list.
			if(null == equippedItems)
			{
				return;
			}

			// Blue comrades share the player layer. Any other team becomes Nightmare tribe on the
			// nightmare layer, and GetHostileLayers reads that layer name back.
			if(TeamType.Blue == teamType)
			{
				gameObject.layer = LayerMask.NameToLayer("player");
			}
			else
			{
				tribe = global::Tribe.Nightmare;
				gameObject.layer = LayerMask.NameToLayer("nightmare");
			}

			if(null != weapon)
			{
				elementType = weapon.Ability.ElementType;
				abnormalType = weapon.Ability.AbnormalType;
				guardLevel = weapon.Ability.GuardLevel;
			}
			backAttackable = true;	// 배어택을 시스템적으로 허용할 것인가?




			// The old ability is passed to RefundAbilityVariable before ability is replaced by one
			// computed from equippedItems.
			AbilityCalculator.RefundAbilityVariable(ability);
			ability = AbilityCalculator.GetAbility(equippedItems);


			// Buffs are applied after the item-based ability and before the level data, so their
			// changes feed the HP, stamina, speed and stability formulas below.
			int buffsCount = buffs.Count;
			for(int i = 0; i < buffsCount; ++i)
			{
				buffs[i].Apply();
			}


			// If no row exists for level, the level bonuses, HP, stamina, speed, status and
			// hpRecover are all left unchanged, though the HUD still runs.
			SDataPlayer playerData = SystemDataMgr.Instance.PlayerMgr.Find(level);
			if(null != playerData)
			{
				ability.Force += playerData.Force;
				ability.Stability += playerData.Stability;
				ability.DecStability += playerData.DecStability;

				if(null != hp)
				{
					hp.maxHealth = AbilityCalculator.GetMaxHP(playerData, ability);	
					hp.Reset();

					// Skill values are scaled by 0.0001: OneMoreLife 2000 with 10000 max health
					// gives 10000 × 0.2 = 2000 extra life.
					float extraLife = hp.maxHealth * (ability.GetSkillValue(SkillType.OneMoreLife) * 0.0001f);
					hp.SetExtraLife(extraLife);
				}

				if(null != stamina)
				{
					stamina.maxStamina = AbilityCalculator.GetMaxST(playerData, ability);
					stamina.maxRecoverPerSec = playerData.Max_ST_Recover;
					// HighPower 1500 turns a base recovery of 10 per second into 10 × 1.15 = 11.5.
					stamina.maxRecoverPerSec *= (1f + ability.GetSkillValue(SkillType.HighPower) * 0.0001f);
					stamina.Reset();
				}



				curMoveSpeed = moveSpeed;
				// Running 2000 with moveSpeed 4 gives 4 + 4 × 0.2 = 4.8 for running and 2.4 for
				// walking.
				curMoveSpeed += (moveSpeed * (ability.GetSkillValue(SkillType.Running) * 0.0001f));
				speedRun = curMoveSpeed;
				speedWalk = curMoveSpeed * 0.5f;


				if(null != status)
				{
					// OneMoreStability scales max stability. The per-second stability decrease is
					// a share of max health: DecStability 50 with 2000 max health gives 2000 ×
					// 0.005 = 10.
					status.MaxStability = ability.Stability * (1f + ability.GetSkillValue(SkillType.OneMoreStability) * 0.0001f);
					status.MaxDecStabilityPerSec = hp.maxHealth * (ability.DecStability * 0.0001f);
					status.SetGroggyAffect(GetAffect(AffectType.Groggy.ToString()));

					// Each abnormal that status has gets its resist from the level row as maxValue
					// and its player affect by name; missing abnormals are skipped.
					Abnormal stun = status.GetAbnormal(AbnormalType.Stun);
					if(null != stun)
					{
						stun.maxValue = playerData.StunResist;	
						stun.SetAffectData(GetAffect(AbnormalType.Stun.ToString()));
					}	

					Abnormal weak = status.GetAbnormal(AbnormalType.Weak);
					if(null != weak)
					{
						weak.maxValue = playerData.WeakResist;					
						weak.SetAffectData(GetAffect(AbnormalType.Weak.ToString()));
					}



					Abnormal poison = status.GetAbnormal(AbnormalType.Poison);
					if(null != poison)
					{
						poison.maxValue = playerData.PoisonResist;					
						poison.SetAffectData(GetAffect(AbnormalType.Poison.ToString()));
					}
					Abnormal explosion = status.GetAbnormal(AbnormalType.Explosion);
					if(null != explosion)
					{
						explosion.maxValue = playerData.ExplosionResist;					
						explosion.SetAffectData(GetAffect(AbnormalType.Explosion.ToString()));
					}

					// Runs only after all the maxima and affect data above have been assigned.
					status.Reset();
				}

				hpRecover = GetAffect(AffectType.HPRecover.ToString());
				if(null != hpRecover)
				{
					hpRecover.Init(this);
				}
			}




			if(null != playerHUD)
			{
				playerHUD.InitHP(this);
			}
		}


		/// <summary>
		/// Stores identity and level without recomputing stats, so SetAbility must run afterwards
		/// for them to take effect. A null items list leaves equippedItems and weapon as they were.
		/// </summary>
		public void SetCharacterInfo(long sn, string _name, int _lv, int _emblem, string _guild, List<InventoryData> items)
		{
			comrade_sn = sn;
			comrade_name = _name;
			emblem = _emblem;
			guild = _guild;
			level = _lv;

			if(null != items)
			{
				equippedItems = items;

				int slotCount = items.Count;
				for(int i = 0; i < slotCount; ++i)
				{
					InventoryData invenData = items[i];

					// The loop stops at the first weapon, so any later weapon items are ignored.
					SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(invenData.item_index, false);
	                if (data.Category == ItemCategory.Weapon)
					{
						weapon = data;
						break;
					}
				}
			}
		}

		public override	SDataAffect	GetAffect(string name)
		{
			// Names are resolved in the player affect table, so every GetAffect call in SetAbility
			// gets player affect data.
			return SystemDataMgr.Instance.PlayerAffectMgr.Find(name);
		}

		#region Action
		protected override void SetActionDatas()
		{ 
			// Without a weapon, the action table and affects are left untouched.
			if(null == weapon)
			{
				return;
			}
			actionDatas.Clear();
			string key = weapon.Type.ToString();
			// Actions are keyed by the weapon type name. The first entry for each action name is
			// initialised and kept; later duplicates are skipped without Init.
			List<SDataAction> list = SystemDataMgr.Instance.PlayerActionMgr.Find(key);
			if(null != list)
			{
				int listCount = list.Count;
				for(int i = 0; i < listCount; ++i)
				{
					SDataAction data = list[i];

					if(false == actionDatas.ContainsKey(data.Name))
					{
						data.Init(this);
						actionDatas.Add(data.Name, data);
					}
				}
			}


			// Affects are set only after the action table has been rebuilt.
			SetAffects();
		}
		#endregion


		public override void RecoverHP()
		{
			// hp를 회복시킨다.
			if(null != hpRecover)
			{
				// Heals with a new HPRecover affect whose rate is 5000 plus the Vampire skill
				// value, so Vampire 500 gives 5500. The comrade is both creator and target.
				Affect_HPRecover affect = new Affect_HPRecover();
				hpRecover.AttackRate = 5000;
				hpRecover.AttackRate += (int)ability.GetSkillValue(SkillType.Vampire);
				affect.Init(this, this, ActionType.Enclose, hpRecover, Vector3.zero, false);
				affect.Apply();

				if(null != playerHUD)
				{
					playerHUD.UpdateHP(this);
				}
			}
		}

		/// <summary>
		/// Sets the rim material.
		/// </summary>
		/// <param name="main_color">Main_color.</param>
		/// <param name="rim_color">Rim_color.</param>
		/// <param name="rim_power">Rim_power.</param>
		/// <param name="rim_intensity">Rim_intensity.</param>
		/// <param name="intensity">Intensity.</param>
		public void SetRimMaterial(Color main_color, Color rim_color, float rim_power, float rim_intensity, float intensity)
		{
			// Includes inactive renderers. In Unity, reading renderer.material gives each renderer
			// its own material instance, so these values change only this character's copies.
			Renderer[] GetRenderers = GetComponentsInChildren<Renderer>(true);
			int arrSize = GetRenderers.Length;
			for(int i = 0; i < arrSize; i++)
			{
				Renderer renderer = GetRenderers[i];
				renderer.material.SetColor("_Color", main_color);
				renderer.material.SetColor("_RimColor", rim_color);
	            renderer.material.SetFloat("_RimPower", rim_power);
	            renderer.material.SetFloat("_RimIntensity", rim_intensity);
	            renderer.material.SetFloat("_Intensity", intensity);
	            renderer.material.SetFloat("_Cutoff", 0.005f);
			}
		}


		/// <summary>
		/// Empty without calling base, so the base skin material step does not run for comrades.
		/// </summary>
		protected override void SetSkinMaterial()
		{
		}


		#region Back Attack

		public override bool TryBackAttack(MoveController target)
		{
			// Refuses a new back attack while one is running, and refuses a null target.
			if(true == IsBackAttacking)
			{
				return false;
			}

			if(null == target)
			{
				return false;
			}

			return StartBack_Attack(target);
		}
		#endregion

		
		#region Combat
		public override int TryGuard(Vector3 attack_dir)
		{
			// Returns 0 when not guarding, when the attack direction is zero, or when it lies
			// within guardAngle of forward. With under 50 stamina it returns 1. Otherwise it
			// returns guardLevel, plus 3 when PerfectGuard triggers, or 0 if stamina is not above
			// zero.
			if(null != characterAnimation
				&& true == characterAnimation.IsGuarding() 
				&& attack_dir != Vector3.zero)
			{
				float ang = Vector3.Angle(attack_dir, cachedTransform.forward);
				if(Mathf.Abs(ang) > guardAngle)
				{
					// 스테미나가 유효하다면 가드 수치를 반환한다.
					if(true == stamina.IsEnough(50f))
					{
						if(stamina.stamina > 0f)
						{
							int critical = 0;
							// The PerfectGuard skill value is used as the chance passed to
							// Util.CheckProbability.
							if(true == Util.CheckProbability((int)ability.GetSkillValue(SkillType.PerfectGuard)))
							{
								critical = 3;
								
								SDataSkill skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(SkillType.PerfectGuard);
								if(null != skill)
								{
									skill.ShowParticleEffect(this);
								}
							}
							
							return (guardLevel + critical);
						}
					}
					else
					{
						return 1;
					}
				}
			}
			return 0;
		}

		public override bool OnSuccessParry (MoveController attacker)
		{
			if(base.OnSuccessParry(attacker) == true)
			{
				// After a parry the comrade is invincible for one second and skills wait 30
				// seconds, shortened by FastBuff; FastBuff 2000 gives 30 × 0.8 = 24.
				hp.Invincible(1.0f);


				float delay = 30f;
				delay *= (1f - ability.GetSkillValue(SkillType.FastBuff) * 0.0001f);

				behaviorTree.OnUseSkill(delay);
				return true;
			}
			return false;
		}


		public override void OnSpawned ()
		{
			// 프롤로그에서는 comrade_sn 강제 할당
			if(null != prologueMgr)
			{
				comrade_sn = 1;
			}

			// 현재 동료가 사망해있다면 제외
			if(true == GameCore.IsInitialized
				&& TeamType.Blue != teamType
				&& comrade_sn <= 0)
			{
				return;
			}
		
			Reset();
		}

		public override void OnHit(Affect_Damage affect)
		{
			if(false == hp.IsAlive)
			{
				return;
			}

			// Only Blue comrades report the physical damage of a hit, recorded under comrade_sn.
			if(TeamType.Blue == teamType
				&& null != gm)
			{
				gm.Recorder.AddAttackDamage(comrade_sn, affect.GetPhysicalDamage());
			}
		}

		public override void OnDie(Affect_Damage affect)
		{
			// Buffs are stopped and cleared on every death path, including capture.
			int buffsCount = buffs.Count;
			for(int i = 0; i < buffsCount; ++i)
			{
				buffs[i].Stop();
			}
			buffs.Clear();



			// With a prologue, or on a fatal hit, the comrade is captured rather than killed if
			// not already held or groggy and the creator is on another, non-None team. It moves to
			// the dead layer, ends combat, back and part attacks, clears actions and affects,
			// hides its shadow and HUD bar, then goes groggy under the creator.
			if(null != prologueMgr
				|| true == affect.IsFatal())
			{
				// 아직 체포가 된 상태는 아니면서 치명타를 맞았다면 체포 상태로 변경시킨다.
				if(null == partAttackBy
					&& null != status
					&& false == status.IsGroggy
					&& TeamType.None != affect.Creator.TeamType
					&& teamType != affect.Creator.TeamType)
				{
					gameObject.layer = LayerMask.NameToLayer("dead");


					EndCombat();
					behaviorTree.OnDie(affect);

					if(null != status)
					{
						status.OnDie();
					}


					if(null != backAttackTo)
					{
						EndBack_Attack();
					}
					else
					{
						ResetBack_Attack();
					}

					backAttackTo = null;


					if(null != partAttackTo)
					{
						EndPart_Attack();
					}
					partAttackTo = null;


					checkGroundTime = 0f;

					ClearAniActions();
					ClearAllAffects();


					if(null != decalShadow)
					{
						decalShadow.gameObject.SetActive(false);
					}

					if(null != playerHUD)
					{
						playerHUD.RemoveHP(this);
					}


					// The creator is handed to StartGroggy and told through OnMakeFatal. The early
					// return skips base.OnDie and the kill record below.
					status.StartGroggy(affect.Creator);
					ShakeCameraOnDie(affect);
					affect.Creator.OnMakeFatal(this);
					return;
				}
			}



			// Ordinary death: the base handling runs, then a non-Blue comrade with a nonzero sn is
			// logged as a corrupt kill unless it killed itself.
			base.OnDie(affect);


			if(false == (affect is Affect_KillMySelf)
				&& null != gm)
			{
				if(TeamType.Blue != teamType 
					&& 0 != comrade_sn)
				{
					gm.Recorder.AddKillCorrupt(comrade_sn);
				}
			}
		}

		public override void OnExplosion(float timeMS, Exploder.ExploderObject.ExplosionState state)
		{
			switch(state)
			{
			case Exploder.ExploderObject.ExplosionState.ExplosionFinished :
				{
					// When the explosion finishes, each fragment returned by GetActiveFragments
					// uses light probes and is rotated -90° about X. When decay is set it also
					// dissolves with decay's settings, and this comrade's own renderers are
					// hidden.
					List<Exploder.Fragment> fragments = Exploder.FragmentPool.Instance.GetActiveFragments();
					int arrSize = fragments.Count;
					for(int i = 0; i < arrSize; i++)
					{
						Exploder.Fragment fragment = fragments[i];
						fragment.meshRenderer.useLightProbes = true;
						fragment.transform.Rotate(new Vector3(1f, 0f, 0f), -90f);

						if(null != decay)
						{
							Dissolve dissolve = fragment.gameObject.GetComponent<Dissolve>();
							if(null == dissolve)
							{
								// An existing Dissolve is reused so repeated explosions do not
								// stack components.
								dissolve = fragment.gameObject.AddComponent<Dissolve>();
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
				}
				break;
			}
		}



		public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
		{
			// A non-Blue comrade killing a player reports the death reason "Corrupt".
			if(TeamType.Blue != teamType)
			{
				if(null != player)
				{
					GameCore.Send_PlayerDie("Corrupt");
				}
			}
		}


		public override void OnPlayerSuccess()
		{
			// On mission success, Blue comrades play the success animation and others kill
			// themselves; OnPlayerFail below does the reverse.
			if(TeamType.Blue == teamType)
			{
				if(null != characterAnimation)
				{
					characterAnimation.Mission_Success();
				}
			}
			else
			{
				if(null != hp)
				{
					hp.KillMySelf(DestructionType.Normal);
				}
			}
		}

		public override void OnPlayerFail()
		{
			if(TeamType.Blue == teamType)
			{
				if(null != hp)
				{
					hp.KillMySelf(DestructionType.Normal);
				}
			}
			else
			{
				if(null != characterAnimation)
				{
					characterAnimation.Mission_Success();
				}
			}
		}


		/// <summary>
		/// Heals, plays this comrade's own pickup particle at its "Center" point, and refreshes the
		/// HUD with the current ability.
		/// </summary>
		public override void OnHPOrbPickup(float add)
		{
			if(null != hp)
			{
				hp.AddHP(add);
			}

			// 펫파보와 나를 구분할 수 있도록 이펙트를 다르게 출력
			if(null != pickupEffectPrefab)
			{
				CreateParticle(pickupEffectPrefab, "Center", true);
			}

			if(null != playerHUD)
			{
				playerHUD.UpdateHP(this, null, Ability);
			}
		}

		/// <summary>
		/// 현재 캐릭터에게 날아가면 안 되는 총알들에 대한 레이어 마스크를 반환한다.
		/// </summary>
		/// <returns>The hostile layers.</returns>
		public override int GetHostileLayers()
		{
			// Builds a mask from the current layer name set in SetAbility. On "player" it holds
			// nightmare, fallen, giant and fairy; on "nightmare" it swaps nightmare for player.
			// Any other layer, such as "dead" after capture, gives 0.
			int layers = 0;


			string thisLayerName = LayerMask.LayerToName(gameObject.layer);
			if(null != thisLayerName)
			{
				switch(thisLayerName)
				{
				case "player" :
					{
						int nightmareMask = 1 << LayerMask.NameToLayer("nightmare");
						int fallenMask = 1 << LayerMask.NameToLayer("fallen");
						int giantMask = 1 << LayerMask.NameToLayer("giant");
						int fairyMask = 1 << LayerMask.NameToLayer("fairy");
						
						layers = nightmareMask | fallenMask | giantMask | fairyMask;
					}
					break;
				case "nightmare" :
					{
						int playerMask = 1 << LayerMask.NameToLayer("player");
						int fallenMask = 1 << LayerMask.NameToLayer("fallen");
						int giantMask = 1 << LayerMask.NameToLayer("giant");
						int fairyMask = 1 << LayerMask.NameToLayer("fairy");
						
						layers = playerMask | fallenMask | giantMask | fairyMask;
					}
					break;
				}
			}

			return layers;
		}
		#endregion


		#region Life Cycle
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		#endregion





		#region Skill
		public override bool StartSkillCoolTime(Command cmd, float cool_time)
		{
			// Fails while the behavior tree's skill is not ready. Cool times of 30 seconds or more
			// are shortened by FastBuff, so 40 with 2500 gives 30, while 20 stays 20.
			if(null != behaviorTree)
			{
				if(false == behaviorTree.IsSkillReady)
				{
					return false;
				}


				float delay = cool_time;
				if(delay >= 30f)
				{
					delay *= (1f - ability.GetSkillValue(SkillType.FastBuff) * 0.0001f);
				}

				behaviorTree.OnUseSkill(delay);
				return true;
			}
			return false;
		}
		#endregion

		#region FaTaL
		public override bool OnPart_Hold(MoveController attacker, BreakablePart breakable_part)
		{
			// A hold is accepted only on a dead, captured comrade that is not stiffened and not
			// already held, from another team, by a living attacker that is not busy with a back
			// or part attack.
			if(characterAnimation.IsStiffen()
				|| teamType == attacker.TeamType
				|| true == hp.IsAlive)
			{
				return false;
			}


			if(null != partAttackBy)
			{
				return false;
			}

			if(null != attacker)
			{
				if(false == attacker.HP.IsAlive)
				{
					return false;
				}

				if(true == attacker.IsBackAttacking
					|| true == attacker.IsPartAttacking)
				{
					return false;
				}


				if(null != status)
				{
					// Groggy ends, the hold animation plays, and the attacker starts its fatal
					// attack; the held part is moved to the dummy layer.
					status.EndGroggy();
				}

				Stop();
				characterAnimation.Part_Hold(breakable_part);
				partAttackBy = attacker;
				partAttackBy.StartFatal_Attack(this, breakable_part);



				breakable_part.gameObject.layer = LayerMask.NameToLayer("dummy");


				if(null != gm)
				{
					gm.OnPart_Hold();
				}
				return true;
			}

			return false;
		}

		public override void OnPart_Hit(BreakablePart breakable_part)
		{
			characterAnimation.Part_Hit(breakable_part);
		}

		public override void OnPart_Release(BreakablePart breakable_part)
		{
			// Finishes a hold with a damage affect at full rates (10000 each), not defensible,
			// with Fatal false. It uses Blast destruction only when explodeOnDie and gore are both
			// on, and passes straight to OnDie with the holder as creator.
			SDataAffect affectData = new SDataAffect();
			if(null != affectData)
			{
				affectData.Type = AffectType.Damage;
				if(true == explodeOnDie && true == GameCore.UseGore)
				{
					affectData.DestructionType = DestructionType.Blast;
				}
				else
				{
					affectData.DestructionType = DestructionType.None;
				}
				affectData.AttackRate = 10000;
				affectData.ElementRate = 10000;
				affectData.AbnormalRate = 10000;
				affectData.DefenseRate = 10000;
				affectData.NormalAttackLevel = 1;
				affectData.GuardAttackLevel = 1;
				affectData.Defensible = false;
				affectData.NumDot = 1;
				affectData.EffectName = string.Empty;
				affectData.EffectDummyName = string.Empty;
				affectData.Fatal = false;
			
				Affect_Damage affect = new Affect_Damage();
				affect.Init(partAttackBy, this, ActionType.Enclose, affectData, Vector3.zero, false);
				OnDie(affect);
			}


			// 공격자에게 HP 회복 어펙트
			if(null != hpRecover)
			{
				// The holder, not the comrade, is healed, at rate 4000.
				Affect_HPRecover affect = new Affect_HPRecover();
				hpRecover.AttackRate = 4000;
				affect.Init(this, partAttackBy, ActionType.Enclose, hpRecover, Vector3.zero, false);
				affect.Apply();
			}

			// Cleared last so both affects above could use the holder.
			partAttackBy = null;
		}


		public override void OnMakeFatal(MoveController target)
		{
			if(null != behaviorTree)
			{
				behaviorTree.FatalTarget = target;
			}
		}

		public override void MakeGroggy(float hold_time)
		{
			// A second groggy while already groggy is ignored.
			if(true == status.IsGroggy)
			{
				return;
			}

			characterAnimation.Groggy();

			if(null != gm
				&& TeamType.Red == teamType) // 체포의 경우 빨간팀의 코스트를 차감
			{
				gm.OnGroggy(this);
			}

			base.MakeGroggy(hold_time);
		}

		public override void ReleaseGroggy()
		{
			// Nothing happens during a hold; OnPart_Release finishes that case.
			if(null != this.partAttackBy)
			{
				return;
			}

			
			// This local shadows the field. It takes whatever status.EndGroggy returns, stays null
			// without status, and becomes the creator of the finishing damage.
			MoveController partAttackBy = null;
			
			if(null != status)
			{
				if(false == status.IsGroggy)
				{
					return;
				}
				
				partAttackBy = status.EndGroggy();
			}
			
			
			// Same finishing damage as OnPart_Release, but always with no destruction.
			SDataAffect affectData = new SDataAffect();
			if(null != affectData)
			{
				affectData.Type = AffectType.Damage;
				affectData.DestructionType = DestructionType.None;
				affectData.AttackRate = 10000;
				affectData.ElementRate = 10000;
				affectData.AbnormalRate = 10000;
				affectData.DefenseRate = 10000;
				affectData.NormalAttackLevel = 1;
				affectData.GuardAttackLevel = 1;
				affectData.Defensible = false;
				affectData.NumDot = 1;
				affectData.EffectName = string.Empty;
				affectData.EffectDummyName = string.Empty;
				affectData.Fatal = false;
				
				Affect_Damage affect = new Affect_Damage();
				affect.Init(partAttackBy, this, ActionType.Enclose, affectData, Vector3.zero, false);
				OnDie(affect);
			}
			
			this.partAttackBy = null;
			
			base.ReleaseGroggy();
		}

		#endregion


		#region Back Attack

		public override bool StartBack_Attack(MoveController target)
		{
			// The AI is held only if the base accepted the back attack.
			if(base.StartBack_Attack(target))
			{
				behaviorTree.HoldAI();
				return true;
			}

			return false;
		}


		public override void EndBack_Attack()
		{
			// With no target there is nothing to end, and the AI is left as it was.
			if(null == backAttackTo)
			{
				return;
			}
			
			
			behaviorTree.ResumeAI();
			base.EndBack_Attack();
		}
		#endregion


		#region Part Attack

		public override void StartFatal_Attack(MoveController target, BreakablePart breakable_part)
		{
			// Ignored while a part or back attack is already running.
			if(IsPartAttacking || IsBackAttacking)
			{
				return;
			}
			
			
			behaviorTree.HoldAI();

			
			
			partAttackTo = breakable_part;
			
			
			Vector3 dir = target.CachedTransform.forward;
			Vector3 pos = target.CachedTransform.position;
			// The facing depends on part and weapon. On the body only Blade keeps the target's
			// forward; on the head Chainsaw and Hammer keep it. The other listed weapons flip it,
			// and unlisted weapon types or parts keep it.
			switch(breakable_part.part)
			{
			case BodyParts.Body :
			{
				switch(Weapon_Type)
				{
				case ItemType.Blade :
					break;
				case ItemType.Cannon :
					dir = -(dir);
					break;
				case ItemType.Chainsaw :
					dir = -(dir);
					break;
				case ItemType.Hammer :
					dir = -(dir);
					break;
				case ItemType.Katana :
					dir = -(dir);
					break;
				case ItemType.Scythe :
					dir = -(dir);
					break;
				}
			}
				break;
			case BodyParts.Head :
			{
				switch(Weapon_Type)
				{
				case ItemType.Blade :
					dir = -(dir);
					break;
				case ItemType.Cannon :
					dir = -(dir);
					break;
				case ItemType.Chainsaw :
					break;
				case ItemType.Hammer :
					break;
				case ItemType.Katana :
					dir = -(dir);
					break;
				case ItemType.Scythe :
					dir = -(dir);
					break;
				}
			}
				break;
			}
			// Placed 0.01 behind the target along dir: a target at the origin facing +Z, with dir
			// flipped to -Z, puts this comrade at (0,0,0.01) facing -Z.
			cachedTransform.position = pos - dir * 0.01f;
			
			
			
			
			
			
			
			
			cachedTransform.forward = dir;
			
			characterAnimation.Fatal_Attack(breakable_part);


			// 공격부위에 따른 방향을 유지해주고 어택 애니메이션을 재생해준다.
			
			
			base.StartFatal_Attack(target, breakable_part);
		}


		public override void EndPart_Attack()
		{
			// Breaks the part and clears the fatal target. If this comrade died meanwhile, the AI
			// stays held and base.EndPart_Attack is skipped.
			if(null != partAttackTo)
			{
				if(null != behaviorTree)
				{
					behaviorTree.FatalTarget = null;
				}


				partAttackTo.Broken();
				partAttackTo = null;
				
				
				if(false == hp.IsAlive)
				{
					return;
				}
				
				
				
				behaviorTree.ResumeAI();
				base.EndPart_Attack();
			}
		}
		#endregion

		public override void AddAffect(Affect affect)
		{
			// Living comrades take affects normally. A dead one drops all affects except a groggy
			// affect while not groggy and not held. That affect is stopped at once if Apply
			// returns true, otherwise kept in holdingAffects, where Update retries it while
			// groggy.
			if(hp.IsAlive)
			{
				base.AddAffect(affect);
			}
			else
			{
				// 체포되지 않은 상태에서 기절 어펙트를 받았다면
				if(false == status.IsGroggy
					&& null == partAttackBy 
					&& affect is Affect_Groggy)
				{
					bool ret = affect.Apply();
					if(true == ret)
					{
						affect.Stop();
						return;
					}
					else
					{
						holdingAffects.Add(affect);
						return;
					}
				}
			}
		}


		/// <summary>
		/// Gets the force. 파워 스킬과 팀원 수 보정을 적용한 Force를 반환한다.
		/// 
		/// </summary>
		/// <returns>The force.</returns>
		public override float GetForce()
		{
			// 파워 업
			float force = (ability.Force * (1f + ability.GetSkillValue(SkillType.HighForce) * 0.0001f));
			// Force is raised by HighForce, then divided by the team size when gm reports more
			// than one. Force 100 with HighForce 5000 and 3 members gives 150 / 3 = 50.
			float teamCount = (null != gm) ? gm.GetTeamNum(teamType) : 1f;
			if(teamCount > 1)
			{
				return (force * (1f / teamCount));			
			}
    		return force;    
		}

		public override int GetWeaponGrade()
		{
			// Grade of the weapon picked in SetCharacterInfo, falling back to the base grade.
			if(null != weapon)
			{
				return weapon.Grade;
			}
			return base.GetWeaponGrade();
		}
	}
}
