/*
 * Drives a character controlled by another networked player, using the shared monster controller
 * base. SetCharacterInfo stores the name, level and equipped item list and picks the weapon.
 * SetAbility, SetActionDatas and LoadAdditionalData read those values, so SetCharacterInfo has to
 * run first. SetAbility returns early while no item list is set, and SetActionDatas does nothing
 * without a weapon. Between serializations the character follows HP, stability, super-combo flag
 * and animator state pushed through OnPhotonSerializeView. Local holds and damage affects are sent
 * to other clients as RPCs, and the RPC_ handlers replay them through the base methods so the
 * replay is not sent again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ire
{
    /// <summary>
    /// Unity adds the HP, Stamina, Status and CharacterController components when this one is
    /// attached, so Init can fetch them with GetComponent; Stamina and Status are still
    /// null-checked where used.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
    [RequireComponent(typeof(HP))]
    [RequireComponent(typeof(Stamina))]
    [RequireComponent(typeof(Status))]
    public class NetPlayerController : MonsterController
    {
        /// <summary>
        /// Registered with the particle pool in LoadAdditionalData and spawned at the "Center"
        /// dummy on orb pickup; leaving it null turns both off.
        /// </summary>
        public Transform pickupEffectPrefab;

        /// <summary>
        /// The first equipped item whose category is Weapon, set in SetCharacterInfo. While null,
        /// Weapon_Type returns the -1 sentinel, SetActionDatas returns at once and GetWeaponGrade
        /// falls back to the base.
        /// </summary>
        SDataItem weapon;
        /// <summary>
        /// Holds the caller's list object itself, so later changes to that list by the caller are
        /// seen here and by AbilityCalculator.
        /// </summary>
        List<BMNet.InventoryData> equippedItems;
        /// <summary>
        /// Filled in SetAbility. RecoverHP sets its AttackRate to 5000 plus a skill bonus and
        /// OnPart_Release sets it to 4000, so the value left on it is whatever the last caller
        /// wrote.
        /// </summary>
        SDataAffect hpRecover;
        /// <summary>
        /// Applied to the ability in SetAbility, re-shown in Reset, stopped and cleared in OnDie,
        /// and cleared again in OnDespawned.
        /// </summary>
        List<Buff> buffs = new List<Buff>();
        /// <summary>
        /// Written only from the remote serialization stream; this client never computes it.
        /// </summary>
        bool isSuperCombo = false;
        string comrade_name = string.Empty;

        /// <summary>
        /// Both values come only from SetCharacterInfo and are exposed read-only below.
        /// </summary>
        protected int emblem;
        protected string guildName;

        public BMNet.ItemType Weapon_Type
        {
            // Casts -1 to the enum as a "no weapon" sentinel, so callers can compare item types
            // without checking weapon for null.
            get {
                if ( weapon != null ) {
                    return weapon.Type;
                }
                return (BMNet.ItemType)(-1);
            }
        }

        public List<BMNet.InventoryData> EquippedItems
        {
            get { return equippedItems; }
        }

        public List<Buff> Buffs
        {
            get { return buffs; }
        }

        public string Comrade_Name
        {
            get { return comrade_name; }
        }

        public int Emblem
        {
            get { return emblem; }
        }

        public string GuildName
        {
            get { return guildName; }
        }
        
#region MonoBehaviour

        /// <summary>
        /// Overrides the base setup without calling base.Init and caches every component the other
        /// methods use. It also adjusts the CharacterController and adds a narrower CapsuleCollider
        /// as a second collider.
        /// </summary>
        protected override void Init()
        {
            GenerateGUID();

            cachedTransform = transform;
            cachedCollider = GetComponent<Collider>();
            hp = GetComponent<HP>();
            status = GetComponent<Status>();            
            characterAnimation = GetComponentInChildren<CharacterAnimation>();
            if ( characterAnimation != null )
            {
                characterAnimation.Init(this);
            }
            decay = GetComponent<Decay>();
            // The "Shadow" child is searched at any depth. If it is found it is raised 0.08 above
            // the pivot, clear of the ground.
            decalShadow = Util.FindRecursively(cachedTransform, "Shadow");
            if ( decalShadow != null )
            {
                decalShadow.localPosition = new Vector3(0.0f, 0.08f, 0.0f);
            }

            characterController = GetComponent<CharacterController>();
            if ( characterController != null )
            {
                characterController.slopeLimit = 55.0f;
                characterController.skinWidth = 0.1f;
                
                Vector3 center = characterController.center;
                // With height 2.0 the center becomes 1.1, so the controller's bottom sits 0.1
                // above the pivot, the same as the skinWidth set above.
                center.y = characterController.height * 0.5f + 0.1f;
                characterController.center = center;

                characterController.material.staticFriction = 0.0f;
                characterController.material.dynamicFriction = 0.0f;
                // The Minimum combine mode takes the lower friction of the two touching surfaces,
                // and this one is 0, so contacts never add friction and the controller slides
                // along walls instead of catching on them.
                characterController.material.frictionCombine = PhysicMaterialCombine.Minimum;

                CapsuleCollider capsuleCol = gameObject.AddComponent<CapsuleCollider>();
                if ( capsuleCol != null )
                {
                    capsuleCol.height = characterController.height;
                    capsuleCol.center = characterController.center;
                    // The capsule copies the controller's height and center but uses half its
                    // radius, so it is slimmer than the movement capsule.
                    capsuleCol.radius = characterController.radius * 0.5f;
                }
            }

            gm = Util.GetGameManager();
            // The back-attack angle is turned into a cosine once here; for example, 60 degrees
            // gives 0.5.
            backAttackCos = Mathf.Cos(Mathf.Deg2Rad * backAttackAngle);

            stamina = GetComponent<Stamina>();
            moveCapacity = 1.0f;            
        }

        /// <summary>
        /// The element type is taken from the weapon before the base runs, so base loading already
        /// sees the weapon's element. It stays unchanged when SetCharacterInfo has not set a
        /// weapon.
        /// </summary>
        public override void LoadAdditionalData()
        {
            if ( weapon != null ) {
                elementType = weapon.Ability.ElementType;
            }

            if ( pickupEffectPrefab != null ) {
                Pools.AddToParticlePool(this, pickupEffectPrefab.gameObject);
            }
            base.LoadAdditionalData();
        }

        /// <summary>
        /// OnSpawned also runs this. Buff effects are shown again because buffs survive a base
        /// reset, and every child BreakablePart is made unbreakable.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            monsterIndex = 0;

            int buff_num = buffs.Count;
            for ( int i = 0; i < buff_num; ++i ) {
                // Shows the visuals only; the stat effects are applied in SetAbility.
                buffs[i].ShowEffect();
            }

            var breakable_parts = GetComponentsInChildren<BreakablePart>();
            int part_num = breakable_parts.Length;
            for ( int i = 0; i < part_num; ++i ) {
                breakable_parts[i].neverBreak = true;
            }
        }

        /// <summary>
        /// A net player can be targeted only while the targetable flag is set, it is alive and it
        /// is not falling; the first failing check returns false.
        /// </summary>
        public override bool IsTargetable() 
        {            
            if ( !targetable ) {
                return false;
            }

            if ( hp.IsAlive == false ) {
                return false;
            }

            if ( IsFalling ) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A public entry point that recomputes every stat, for example after AddBuff, because
        /// adding a buff does not apply it.
        /// </summary>
        public void ResetAbility()
        {
            SetAbility();
        }

        /// <summary>
        /// Once dead and groggy, only Groggy affects are ticked here, each through Apply, and an
        /// affect is removed when Apply reports it is done.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if ( hp.IsAlive == false && status.IsGroggy == true )
            {
                // Iterates over a copy, because RemoveAffect changes holdingAffects and changing
                // the list inside its own loop would skip entries or throw.
                List<Affect> affects = new List<Affect>(holdingAffects);
                int affect_num = affects.Count;
                for ( int i = 0; i < affect_num; ++i ) {
                    Affect affect = affects[i];
                    if ( affect is Affect_Groggy ) {
                        bool done = affect.Apply();
                        if ( done ) {
                            RemoveAffect(affect);
                        }
                    }
                }
            }
        }

#endregion

        /// <summary>
        /// The buff is only stored here. Its stats apply on the next SetAbility run, for example
        /// through ResetAbility.
        /// </summary>
        public void AddBuff(SDataSkill data)
        {
            Buff buff = new Buff();
            buff.Init(this, this, data);
            buffs.Add(buff);
        }

        /// <summary>
        /// Order matters. The ability is rebuilt from equipment, buffs are applied on top of it,
        /// level data is added, and then HP, stamina and status limits are derived from the result.
        /// Buffs applied earlier would be lost when AbilityCalculator replaces the ability object.
        /// </summary>
        protected override void SetAbility()
        {
            if ( equippedItems == null ) {
                return;
            }

            // Team1 goes on the "player" layer. Every other team becomes the Nightmare tribe on
            // the "nightmare" layer, and GetHostileLayers chooses targets from that layer name.
            if ( teamType == MatchTeam.Team1 ) {
                gameObject.layer = LayerMask.NameToLayer("player");
            }
            else {
                tribe = Tribe.Nightmare;
                gameObject.layer = LayerMask.NameToLayer("nightmare");                
            }

            if ( weapon != null ) {
                elementType = weapon.Ability.ElementType;
                abnormalType = weapon.Ability.AbnormalType;
                guardLevel = weapon.Ability.GuardLevel;
            }
            
            backAttackable = true;
            // Replaces the ability object entirely, which is why the buff loop has to come after
            // this line.
            ability = AbilityCalculator.GetAbility(equippedItems);

            int buff_num = buffs.Count;
            for ( int i = 0; i < buff_num; ++i ) {
                buffs[i].Apply();
            }
            
            // Level data is looked up by the level set in SetCharacterInfo. If there is no entry,
            // the bonuses and the HP, stamina and status limits are all skipped, but the layer,
            // ability and buffs are still set.
            SDataPlayer dataPlayer = SystemDataMgr.Instance.PlayerMgr.Find(level);
            if ( dataPlayer != null ) {
                ability.Force += dataPlayer.Force;
                ability.Stability += dataPlayer.Stability;
                ability.DecStability += dataPlayer.DecStability;

                if ( hp != null ) {
                    hp.maxHealth = AbilityCalculator.GetMaxHP(dataPlayer, ability);
                    hp.Reset();

                    // Skill values are scaled by 0.0001. For example, maxHealth 1000 with an
                    // ExtraLife value of 1500 gives 1000 × 0.15 = 150 extra life.
                    float extra_life = hp.maxHealth * (ability.GetSkillValue(BMNet.SkillType.ExtraLife) * 0.0001f);
                    hp.SetExtraLife(extra_life);
                }

                if ( stamina != null ) {
                    stamina.maxStamina = AbilityCalculator.GetMaxST(dataPlayer, ability);
                    stamina.maxRecoverPerSec = dataPlayer.Max_ST_Recover;
                    // For example, a base recovery of 10 per second with a Max_ST_Recover value of
                    // 2000 gives 10 × 1.2 = 12 per second.
                    stamina.maxRecoverPerSec *= (1 + (ability.GetSkillValue(BMNet.SkillType.Max_ST_Recover) * 0.0001f));
                    stamina.Reset();
                }

                if ( status != null ) {
                    status.MaxStability = ability.Stability * (1.0f + (ability.GetSkillValue(BMNet.SkillType.Stability) * 0.0001f));
                    // This scales with max health, not stability. For example, 1000 HP with
                    // DecStability 50 gives 1000 × 0.005 = 5 per second.
                    status.MaxDecStabilityPerSec = hp.maxHealth * (ability.DecStability * 0.0001f);                    
                    status.SetGroggyAffect(GetAffect(AffectType.Groggy.ToString()));

                    // Each abnormal status gets its resist value from the level data as its cap
                    // and its affect data from the player affect table under the enum name. A
                    // missing abnormal is skipped.
                    Abnormal stun = status.GetAbnormal(AbnormalType.Stun);
                    if ( stun != null ) {
                        stun.maxValue = dataPlayer.StunResist;
                        stun.SetAffectData(GetAffect(AbnormalType.Stun.ToString()));
                    }

                    Abnormal weak = status.GetAbnormal(AbnormalType.Weak);                    
                    if ( weak != null ) {
                        weak.maxValue = dataPlayer.WeakResist;
                        weak.SetAffectData(GetAffect(AbnormalType.Weak.ToString()));
                    }
                    
                    Abnormal poison = status.GetAbnormal(AbnormalType.Poison);
                    if ( poison != null ) {
                        poison.maxValue = dataPlayer.PoisonResist;
                        poison.SetAffectData(GetAffect(AbnormalType.Poison.ToString()));
                    }

                    Abnormal explosion = status.GetAbnormal(AbnormalType.Explosion);
                    if ( explosion != null ) {
                        explosion.maxValue = dataPlayer.ExplosionResist;
                        explosion.SetAffectData(GetAffect(AbnormalType.Explosion.ToString()));
                    }
                    
                    // Runs after all four abnormals and the stability limits are set, so the reset
                    // starts from the new caps.
                    status.Reset();
                }

                hpRecover = GetAffect(AffectType.HPRecover.ToString());
                if ( hpRecover != null ) {
                    hpRecover.Init(this);
                }                
            }

            // The HUD is set up last so it reads the new maxHealth and extra life.
            if ( playerHUD != null ) {
                playerHUD.InitHP(this);
            }
        }

        /// <summary>
        /// Must run before SetAbility or SetActionDatas. When items is null, equippedItems and
        /// weapon keep any earlier values.
        /// </summary>
        public void SetCharacterInfo(string _name, int lv, List<BMNet.InventoryData> items, int emblem, string guild_name)
        {
            comrade_name = _name;
            level = lv;
            this.emblem = emblem;
            guildName = guild_name;

            if ( items != null ) {
                equippedItems = items;
                int num = items.Count;
                for ( int i = 0; i < num; ++i ) {                
                    var item = items[i];
                    SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index, false);
                    if ( data.Category == BMNet.ItemCategory.Weapon ) {
                        weapon = data;
                        // Stops at the first weapon, so later weapon entries in the list are
                        // ignored.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Always reads the player affect table. Remote RPC handlers call this on the sender's
        /// controller to rebuild affects by name.
        /// </summary>
        public override SDataAffect GetAffect(string name)
        {
            return SystemDataMgr.Instance.PlayerAffectMgr.Find(name);
        }

        /// <summary>
        /// Actions are loaded from the player action table under the weapon type's enum name. If
        /// several actions share a Name, the first is kept and initialized, and later ones are
        /// neither initialized nor stored.
        /// </summary>
        protected override void SetActionDatas()
        {
            if ( weapon == null ) {
                return;
            }

            // The clear happens after the weapon check, so a call without a weapon keeps the old
            // action table.
            actionDatas.Clear();

            string weapon_type = weapon.Type.ToString();
            List<SDataAction> action_datas = SystemDataMgr.Instance.PlayerActionMgr.Find(weapon_type);
            if ( action_datas != null ) {
                int num = action_datas.Count;
                for ( int i = 0; i < num; ++i ) {
                    SDataAction action = action_datas[i];

                    if ( actionDatas.ContainsKey(action.Name) == false ) {                        
                        action.Init(this);
                        actionDatas.Add(action.Name, action);
                    }                 
                }                
            }
            // Affects are set only after the action table is filled, and only when a weapon exists
            // because of the early return above.
            SetAffects();   // SetActionDatas에서 호출하면 성공.
        }
        
        /// <summary>
        /// The affect data is shared, so its AttackRate is reset before each use and the skill
        /// bonus does not pile up. For example, a BloodyHunter value of 1000 makes the rate 6000.
        /// </summary>
        public override void RecoverHP()
        {
            if ( hpRecover != null ) {
                Affect_HPRecover affect = new Affect_HPRecover();

                hpRecover.AttackRate = 5000;
                hpRecover.AttackRate += (int)ability.GetSkillValue(BMNet.SkillType.BloodyHunter);

                affect.Init(this, this, ActionType.Enclose, hpRecover, Vector3.zero, false);
                affect.Apply();            
            }
        }
        
        /// <summary>
        /// Uses every Renderer in the hierarchy, including inactive ones. Reading renderer.material
        /// gives each renderer its own material instance, so these values do not change the shared
        /// material asset.
        /// </summary>
        public void SetRimMaterial(Color main_color, Color rim_color, float rim_power, float rim_intensity, 
                                   float intensity)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            int num = renderers.Length;
            for ( int i = 0; i < num; ++i ) {
                Renderer renderer = renderers[i];

                renderer.material.SetColor("_Color", main_color);
                renderer.material.SetColor("_RimColor", rim_color);
                renderer.material.SetFloat("_RimPower", rim_power);
                renderer.material.SetFloat("_RimIntensity", rim_intensity);
                renderer.material.SetFloat("_Intensity", intensity);
                renderer.material.SetFloat("_Cutoff", 0.005f);	// 릴리즈 빌드에서 UseLightProbes가 적용안되는 현상 해결.
            }
        }

        /// <summary>
        /// Left empty on purpose so the base skin material logic does not run for net players.
        /// </summary>
        protected override void SetSkinMaterial()
        {
        }

        /// <summary>
        /// This controller never starts a back attack; the attacker's side decides that and tells
        /// it through RPC_OnBack_Hold.
        /// </summary>
        public override bool TryBackAttack(MoveController target)
        {
            return false;
        }
        
#region Spawn/Despawn

        /// <summary>
        /// Calls this class's Reset, which also runs base.Reset, rather than base.OnSpawned.
        /// </summary>
        public override void OnSpawned()
        {
            Reset();
        }

        /// <summary>
        /// Dropped buffs stop reapplying on the next SetAbility, and Reset has nothing to re-show.
        /// </summary>
        public override void OnDespawned()
        {
            base.OnDespawned();

            buffs.Clear();
        }

#endregion

#region Checking

        /// <summary>
        /// Empty, so ground checks never run for this controller.
        /// </summary>
        protected override void CheckGround() {}

#endregion

#region Affect
        
        /// <summary>
        /// Damage is ignored while this character back-attacks someone, while someone other than
        /// the damage creator holds it from behind, or while its animation is untouchable.
        /// Otherwise the creator is told of the hit, then HP is reduced, and stability and hit
        /// reaction are handled only if it survives.
        /// </summary>
        public override void OnDamage(Affect_Damage affect)
        {
            if ( backAttackTo != null ) {
                return ;
            }
            if ( backAttackBy != null && affect.Creator != backAttackBy ) {
                return ;
            }
            if ( characterAnimation.IsUntouchable() ) {
                return ;
            }

            if ( affect.Creator != null ) {
                affect.Creator.OnHit(affect);
            }

            if ( hp != null ) {
                hp.OnDamage(affect, gm.IsSuspend);                
            }

            if ( hp.IsAlive == false ) {
                return ;
            }

            if ( status != null ) {                
                status.OnDamage(affect);
                if ( status.IsGroggy == false ) {
                    // A groggy character takes stability damage but plays no hit reaction.
                    status.GetHitStep(affect);
                }                
            }
        }

        /// <summary>
        /// Buffs are stopped and cleared before HP and the base handle the death, so no buff effect
        /// outlives it. The HUD is refreshed afterward, and the match manager is told only while
        /// Photon is connected.
        /// </summary>
        public override void OnDie(Affect_Damage affect)
        {
            int buffnum = buffs.Count;            
            for ( int i = 0; i < buffnum; ++i ) {
                buffs[i].Stop();
            }            
            buffs.Clear();

            if ( hp != null ) {
                hp.OnDie(affect);
            }
            
            base.OnDie(affect);

            if ( playerHUD != null ) {
                playerHUD.UpdateHP(this, null, null);                
            }

            if (PhotonNetwork.connected)
            {   
                // Assumes the game manager is a NetMatchMgr whenever Photon is connected.
                NetMatchMgr net_mgr = gm as NetMatchMgr;
                net_mgr.OnPlayerDie(affect, this);
            }
        }

        /// <summary>
        /// Only the ExplosionFinished state is handled. Each fragment the pool reports as active
        /// gets light probes, a -90° turn around X and, when a Decay component exists, a Dissolve
        /// copied from the Decay settings. Then this character's own renderers are hidden.
        /// </summary>
        public override void OnExplosion(float timeMS, Exploder.ExploderObject.ExplosionState state)
        {
            switch ( state ) {
            case Exploder.ExploderObject.ExplosionState.ExplosionFinished:
                List<Exploder.Fragment> list = Exploder.FragmentPool.Instance.GetActiveFragments();
                int frags_num = list.Count;
                for ( int i = 0; i < frags_num; ++i ) {                    
                    Exploder.Fragment frags = list[i];
                    frags.meshRenderer.useLightProbes = true;
                    frags.transform.Rotate(new Vector3(1.0f, 0.0f, 0.0f), -90.0f);	// 각각의 조각들마다 회전.

                    if ( decay != null ) {
                        Dissolve dissolve = frags.gameObject.GetComponent<Dissolve>();
                        if ( dissolve == null ) {
                            // An existing Dissolve left on a pooled fragment is reused instead of
                            // adding a second one.
                            dissolve = frags.gameObject.AddComponent<Dissolve>();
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

        /// <summary>
        /// Match outcomes and kill credit are not handled by this controller.
        /// </summary>
        public override void OnKillPlayer(PlayerController player, Affect_Damage affect) {}
        public override void OnPlayerSuccess() {}
        public override void OnPlayerFail() {}

        /// <summary>
        /// The amount restored is ignored here; only the pickup particle is shown.
        /// </summary>
        public override void OnHPOrbPickup(float add)
        {
            if ( pickupEffectPrefab != null ) {
                CreateParticle(pickupEffectPrefab, "Center", true);
            }
        }

        /// <summary>
        /// Builds a bit mask from the current layer name. For example, a "player" character gets
        /// the nightmare, fallen, giant and fairy bits. Any other layer name, such as "dead" after
        /// RPC_StartGroggy, yields 0, so nothing counts as hostile.
        /// </summary>
        public override int GetHostileLayers()
        {
            int hostilelayers = 0;

            string layerName = LayerMask.LayerToName(gameObject.layer);
            switch ( layerName ) {
            case "player":
                hostilelayers = (1 << LayerMask.NameToLayer("nightmare") |
                                 1 << LayerMask.NameToLayer("fallen") |
                                 1 << LayerMask.NameToLayer("giant") |
                                 1 << LayerMask.NameToLayer("fairy"));
                break;
            case "nightmare":
                hostilelayers = (1 << LayerMask.NameToLayer("player") |
                                 1 << LayerMask.NameToLayer("fallen") |
                                 1 << LayerMask.NameToLayer("giant") |
                                 1 << LayerMask.NameToLayer("fairy"));
                break;
            }

            return hostilelayers;
        }

        /// <summary>
        /// Returns false and starts no cooldown, so net players never run skill cooldown timers
        /// here.
        /// </summary>
        public override bool StartSkillCoolTime(Command cmd, float cool_time)
        {
            return false;
        }

        /// <summary>
        /// The requested move is discarded and speed is zeroed, so local movement calls never move
        /// this character.
        /// </summary>
        public override void Move(Vector3 move)
        {
            speed = Vector3.zero;
        }

#endregion

#region Back Hold and Release     

        /// <summary>
        /// When the base accepts the hold, other clients get the attacker's owner and pose. This
        /// character is then placed 1.5 units in front of the attacker, facing the same way. For
        /// example, an attacker at the origin facing +Z puts it at (0, 0, 1.5).
        /// </summary>
        protected override bool OnBack_Hold(MoveController attacker)
        {
            if ( base.OnBack_Hold(attacker) == true ) {
                Vector3 attacker_pos = attacker.CachedTransform.position;
                Vector3 attacker_forward = attacker.CachedTransform.forward;

                // Sent before the local move, with the attacker's pose, so each receiver can work
                // out the same placement in RPC_OnBack_Hold.
                if ( PhotonNetwork.connected ) {
                    photonView.RPC("RPC_OnBack_Hold", PhotonTargets.Others, 
                                    attacker.photonView.owner, attacker_pos, attacker_forward);
                }
                
                cachedTransform.position = attacker_pos + (attacker_forward * 1.5f);
                cachedTransform.forward = attacker_forward;
            
                return true;
            }

            return false;
        }

        /// <summary>
        /// The base release runs first, and then the other clients replay it through
        /// RPC_OnBack_Release.
        /// </summary>
        protected override void OnBack_Release()
        {
            base.OnBack_Release();

            if ( PhotonNetwork.connected ) {
                photonView.RPC("RPC_OnBack_Release", PhotonTargets.Others);
            }            
        }

        /// <summary>
        /// A part hold is accepted only when this character is not stiffened, belongs to another
        /// team, is already at zero HP, is not already held, and the attacker is alive and not busy
        /// with another back or part attack. On success the groggy state ends and the attacker
        /// begins its fatal attack.
        /// </summary>
        public override bool OnPart_Hold(MoveController attacker, BreakablePart breakable_part)
        {                        
            if ( characterAnimation.IsStiffen() ) {
                return false;
            }

            if ( teamType == attacker.TeamType ) {
                return false;
            }

            if ( hp.IsAlive == true ) {
                return false;
            }

            if ( partAttackBy != null ) {
                return false;
            }

            if ( attacker != null ) {
                if ( attacker.HP.IsAlive == false ) {
                    return false;
                } 
                else if ( attacker.IsBackAttacking == true || attacker.IsPartAttacking == true ) {
                    return false;
                }

                if ( status != null ) {
                    status.EndGroggy();
                }

                Stop();
                characterAnimation.Part_Hold(breakable_part);
                
                partAttackBy = attacker;
                partAttackBy.StartFatal_Attack(this, breakable_part);

                // The held part moves to the "dummy" layer, so layer-based queries no longer treat
                // it as a normal part.
                breakable_part.gameObject.layer = LayerMask.NameToLayer("dummy");

                if ( PhotonNetwork.connected ) {
                    // Only holds by a PlayerController are sent to other clients.
                    if ( attacker is PlayerController ) {
                        photonView.RPC("RPC_OnPart_Hold", PhotonTargets.Others, 
                                        attacker.photonView.owner, breakable_part.part);
                    }
                }
                
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Hits on a part only play an animation while a part attacker is recorded.
        /// </summary>
        public override void OnPart_Hit(BreakablePart breakable_part)
        {
            if ( partAttackBy == null ) {
                return;
            }
            
            characterAnimation.Part_Hit(breakable_part);
        }

        /// <summary>
        /// Finishes a part hold. An unblockable damage affect at full rates, credited to the
        /// holder, goes through OnDie, and then an HP recovery affect runs at rate 4000.
        /// partAttackBy is cleared last so both affects can still use it.
        /// </summary>
        public override void OnPart_Release(BreakablePart breakable_part)
        {
            if ( partAttackBy == null ) {
                return;
            }

            SDataAffect affectData = new SDataAffect();
            if ( affectData != null ) {
                affectData.Type = AffectType.Damage;
                // The body blasts apart only when this character explodes on death and gore is
                // enabled; otherwise there is no destruction.
                if ( explodeOnDie == true && GameCore.UseGore == true ) {
                    affectData.DestructionType = DestructionType.Blast;
                }
                else {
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

            if ( hpRecover != null ) {
                Affect_HPRecover affect = new Affect_HPRecover();

                hpRecover.AttackRate = 4000;
                // Passes the holder as the second argument, where RecoverHP passes this for both.
                affect.Init(this, partAttackBy, ActionType.Enclose, hpRecover, Vector3.zero, false);
                affect.Apply();
            }
            
            partAttackBy = null;
        }

        /// <summary>
        /// The hold time is ignored. The groggy animation plays only if the status is not already
        /// groggy.
        /// </summary>
        public override void MakeGroggy(float hold_time) 
        {
            if ( status.IsGroggy == true ) {
                return ;
            }

            characterAnimation.Groggy();            
        }

        public override void ReleaseGroggy() {}

        /// <summary>
        /// The target is stored before the null check, so a null target also clears any earlier
        /// backAttackTo. The result is false when this character is dead or the target is null.
        /// </summary>
        public override bool StartBack_Attack(MoveController target)
        {
            if ( hp.IsAlive == false ) {
                return false;
            }

            backAttackTo = target;
            if ( backAttackTo == null ) {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Does nothing when no back attack is running; otherwise it resets the back-attack state.
        /// </summary>
        public override void EndBack_Attack()
        {
            if ( backAttackTo == null ) {
                return ;
            }

            ResetBack_Attack();

            if ( hp.IsAlive == false ) {
                return ;
            }
        }

        /// <summary>
        /// Moves this attacker 0.01 units from the target along the chosen facing and plays the
        /// fatal attack. On RIGHT_ARM every listed weapon except GS turns the facing around, and on
        /// HEAD every one except CR and RF does. Other parts keep the target's forward.
        /// </summary>
        public override void StartFatal_Attack(MoveController target, BreakablePart breakable_part)
        {
            if ( IsPartAttacking == true || IsBackAttacking == true ) {
                return ;
            }

            partAttackTo = breakable_part;

            Vector3 targetForward = target.CachedTransform.forward;
            Vector3 targetPosition = target.CachedTransform.position;
            BMNet.BodyParts uid = breakable_part.part;
            switch ( uid ) {
            case BMNet.BodyParts.RIGHT_ARM:
                switch ( Weapon_Type ) {
                case BMNet.ItemType.GS:
                    break;
                case BMNet.ItemType.MG:
                    targetForward = -targetForward;
                    break;
                case BMNet.ItemType.CR:
                    targetForward = -targetForward;
                    break;
                case BMNet.ItemType.RF:
                    targetForward = -targetForward;
                    break;
                case BMNet.ItemType.SS:
                    targetForward = -targetForward;
                    break;
                case BMNet.ItemType.BK:
                    targetForward = -targetForward;
                    break;      
                }
                break;
            case BMNet.BodyParts.HEAD:
                switch ( Weapon_Type ) {
                case BMNet.ItemType.GS:
                    targetForward = -targetForward;
                    break;
                case BMNet.ItemType.MG:
                    targetForward = -targetForward;
                    break;
                case BMNet.ItemType.CR:
                    break;
                case BMNet.ItemType.RF:
                    break;
                case BMNet.ItemType.SS:
                    targetForward = -targetForward;
                    break;
                case BMNet.ItemType.BK:
                    targetForward = -targetForward;
                    break;                
                }                
                break;            
            }
            // For example, with a target facing +Z, HEAD and GS, the facing becomes -Z and the
            // position is the target's plus 0.01 on Z.
            cachedTransform.position = targetPosition - targetForward * 0.01f;
            cachedTransform.forward = targetForward;            
            
            characterAnimation.Fatal_Attack(breakable_part);
            base.StartFatal_Attack(target, breakable_part);
        }
        
        /// <summary>
        /// The held part is always broken and cleared, but the base cleanup runs only while this
        /// character is alive.
        /// </summary>
        public override void EndPart_Attack()
        {            
            if ( partAttackTo != null ) {
                partAttackTo.Broken();
                partAttackTo = null;

                if ( hp.IsAlive == false ) {
                    return ;
                }

                base.EndPart_Attack();
            }            
        }

#endregion

        /// <summary>
        /// After the base adds the affect, only damage created by a PlayerController is sent on,
        /// and by name. Receivers rebuild it through RPC_AddAffect, which calls base.AddAffect and
        /// so does not send it again.
        /// </summary>
        public override void AddAffect(Affect affect)
        {
            base.AddAffect(affect);

            if ( PhotonNetwork.connected ) {
                if ( affect.Creator is PlayerController && affect.GetAffectType() == AffectType.Damage ) {
                    photonView.RPC("RPC_AddAffect", PhotonTargets.Others,
                                    affect.Creator.photonView.owner, affect.Name, affect.GetActionType(), affect.AttackDir);
                }
            }
        }
        
        public override bool IsSuperCombo()
        {
            return isSuperCombo;
        }
        
        /// <summary>
        /// The equipped weapon's grade takes priority; the base value is used only when no weapon
        /// is set.
        /// </summary>
        public override int GetWeaponGrade()
        {
            if ( weapon != null ) {
                return weapon.Grade;
            }
            
            return base.GetWeaponGrade();
        }

        public override void StartCombat()
        {
        }

        /// <summary>
        /// Nothing is written on the local side. On the remote side values must be read in the
        /// sender's order: HP, stability, super-combo flag, animator state hash, Speed, RunAniX,
        /// RunAniY, and Stance only for RF weapons.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if(stream.isWriting) // local
            {
            }
            else // remote
            {
                // Returns before reading anything while the component is inactive or disabled.
                if ( isActiveAndEnabled == false ) {
                    return;
                }

                // param1 : HP
                if ( hp != null ) {
                    hp.health = (float)stream.ReceiveNext();
                    // After HP changes, the berserker check runs and the HUD bar is updated.
                    hp.CheckIfBerserker();
                    if ( playerHUD != null ) {
                        playerHUD.UpdateHP(this, null, null);
                    }
                }

                // param2 : Stability
                if ( status != null ) {
                    status.stability = (float)stream.ReceiveNext();
                }
                                
                // param3 : isSuperCombo
                isSuperCombo = (bool)stream.ReceiveNext();

                // animation
                if ( characterAnimation != null ) {
                    Animator animator = characterAnimation.animator;
                    if ( animator != null && animator.isInitialized == true ) {
                        int state_hash = (int)stream.ReceiveNext();
                        AnimatorStateInfo state_info = animator.GetCurrentAnimatorStateInfo(0);		
                        // A different state is jumped to at once with a zero-length crossfade.
                        // When the state matches, a non-looping clip past 98% is restarted, so a
                        // one-shot action the sender repeats plays again here. Restarts stop once
                        // the game reaches End.
                        if ( state_hash != state_info.fullPathHash ) {
                            animator.CrossFade(state_hash, 0.0f, 0); // 미세한 모션 지연을 먼저 해결한 상태에서 체크.						
                        }
                        else if ( gm.CurProcess != GameMgr.GameProcess.End ) {                            
                            if ( state_info.normalizedTime > 0.98f && state_info.loop == false ) {
                                animator.Play(state_hash, 0, 0.0f);
                            }                                                        
                        }

                        animator.SetFloat("Speed", (float)stream.ReceiveNext());
                        animator.SetFloat("RunAniX", (float)stream.ReceiveNext());
                        animator.SetFloat("RunAniY", (float)stream.ReceiveNext());

                        if ( Weapon_Type == BMNet.ItemType.RF ) {
                            animator.SetFloat("Stance", (float)stream.ReceiveNext());
                        }
                    }
                }
            }
        }

        public override bool IsNetPlayer()
        {
            return true;
        }

        /// <summary>
        /// Threaten raises force, and the result is split across the team. For example, Force 100
        /// with Threaten 2000 gives 120, and on a three-player team each gets 40.
        /// </summary>
        public override float GetForce()
        {
            float force = ability.Force * (1.0f + (ability.GetSkillValue(BMNet.SkillType.Threaten) * 0.0001f));

            float numplayer = gm.GetTeamNum(teamType);
            if ( numplayer > 1 ) {
                return  force * (1.0f / numplayer);
            }

            return force;
        }

        /// <summary>
        /// After the base runs, the first Collider found on this object by GetComponent is turned
        /// on or off as well.
        /// </summary>
        protected override void SetCollide(bool enable)
        {
            base.SetCollide(enable);

            Collider col = GetComponent<Collider>();
            if ( col != null ) {
                col.enabled = enable;
            }            
        }

#region PunRPC

        /// <summary>
        /// Replays another client's extra-life use on this copy.
        /// </summary>
        [PunRPC]
        void RPC_UseExtraLife()
        {
            UseExtraLife();
        }

        /// <summary>
        /// Maps the four abnormal affect types to the matching abnormal status and activates it,
        /// credited to the sender's controller. Other types, or a sender without a MoveController
        /// tag, do nothing.
        /// </summary>
        [PunRPC]
        void RPC_ActivateAbnormal(PhotonPlayer player, AffectType affect_type)
        {
            MoveController creator = player.TagObject as MoveController;
            if ( creator != null ) {
                Abnormal abnormal = null;
                switch ( affect_type ) {
                case AffectType.Stun:
                    abnormal = status.GetAbnormal(AbnormalType.Stun);
                    break;
                case AffectType.Weak:
                    abnormal = status.GetAbnormal(AbnormalType.Weak);
                    break;
                case AffectType.Poison:
                    abnormal = status.GetAbnormal(AbnormalType.Poison);
                    break;
                case AffectType.Explosion:
                    abnormal = status.GetAbnormal(AbnormalType.Explosion);
                    break;
                }

                if ( abnormal != null ) {
                    abnormal.Activate(creator);
                }
            }            
        }

        /// <summary>
        /// Ignored once dead. The affect is added through base.AddAffect, so this class's broadcast
        /// step is skipped and it is not sent on again.
        /// </summary>
        [PunRPC]
        void RPC_StartSuddenDeath()
        {
            if ( hp.IsAlive == false ) {
                return ;
            }

            SDataAffect affectData = GetAffect("SuddenDeath");
            if ( affectData != null ) {
                affectData.Init(this);
                Affect_SuddenDeath affect = new Affect_SuddenDeath();
                affect.Init(this, this, ActionType.None, affectData, Vector3.zero, false);
                
                if ( affect != null ) {
                    base.AddAffect(affect);
                }
            }
        }

        /// <summary>
        /// Rebuilds the damage from the sender's affect table to get its creator. It then forces
        /// zero HP, moves to the "dead" layer and ends combat, and unwinds back and part attacks
        /// before clearing actions and affects. Groggy starts last, once everything else is
        /// cleared.
        /// </summary>
        [PunRPC]
        void RPC_StartGroggy(PhotonPlayer player, string affect_name, ActionType action_type, Vector3 attack_dir)
        {
            MoveController creator = player.TagObject as MoveController;
            if ( creator != null ) {                
                SDataAffect affectData = creator.GetAffect(affect_name);
                if ( affectData != null ) {                    
                    Affect_Damage affect = new Affect_Damage();
                    affect.Init(creator, this, action_type, affectData, attack_dir, false);
                    if ( affect != null ) {
                        hp.health = 0.0f;
                        // On the "dead" layer GetHostileLayers returns 0.
                        gameObject.layer = LayerMask.NameToLayer("dead");
                        EndCombat();

                        if ( status != null ) {                            
                            status.OnDie();
                        }
                        
                        if ( backAttackTo != null ) {
                            EndBack_Attack();                        
                        }
                        else {
                            ResetBack_Attack();
                        }                        
                        backAttackTo = null;
                        
                        if ( partAttackTo != null ) {
                            EndPart_Attack();
                        }                        
                        partAttackTo = null;

                        checkGroundTime = 0.0f;
                        ClearAniActions();                
                        ClearAllAffects();
                        if ( decalShadow != null ) {
                            decalShadow.gameObject.SetActive(false);
                        }
                        if ( playerHUD != null ) {
                            playerHUD.RemoveHP(this);
                        }
                        
                        status.StartGroggy(affect.Creator);                        
                        ShakeCameraOnDie(affect);                                                
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless groggy. Ending groggy returns the attacker, who is credited with the
        /// same full-rate, unblockable damage used in OnPart_Release, here always without blast
        /// destruction.
        /// </summary>
        [PunRPC]
        void RPC_ReleaseGroggy()
        {
            MoveController attacker = null;
            if ( status != null ) {
                if ( status.IsGroggy == false ) {
                    return ;
                }

                attacker = status.EndGroggy();
            }            
            
            SDataAffect affectData = new SDataAffect();
            if ( affectData != null ) {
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
                affect.Init(attacker, this, ActionType.Enclose, affectData, Vector3.zero, false);
                OnDie(affect);                
            }
                        
            partAttackBy = null;
        }

        /// <summary>
        /// Rebuilds the killing affect from the sender's table by name. An affect of type Poison
        /// becomes an Affect_Poison, and anything else becomes a plain Affect_Damage, before OnDie.
        /// </summary>
        [PunRPC]
        void RPC_OnDie(PhotonPlayer player, string affect_name, ActionType action_type, Vector3 attack_dir)
        {
            MoveController creator = player.TagObject as MoveController;
            if ( creator != null ) {
                SDataAffect affectData = creator.GetAffect(affect_name);
                if ( affectData != null ) {
                    Affect_Damage affect = null;
                    if ( affectData.Type == AffectType.Poison ) {
                        affect = new Affect_Poison();
                    }
                    else {
                        affect = new Affect_Damage();
                    }

                    if ( affect != null ) {
                        affect.Init(creator, this, action_type, affectData, attack_dir, false);
                        OnDie(affect);
                    }
                }
            }
        }

        /// <summary>
        /// The counterpart of AddAffect's broadcast. The sender's tag must be a
        /// NetPlayerController, and the affect is added through the base so it is not sent again.
        /// </summary>
        [PunRPC]
        void RPC_AddAffect(PhotonPlayer player, string affect_name, ActionType action_type, Vector3 attack_dir)
        {
            NetPlayerController creator = player.TagObject as NetPlayerController;
            if ( creator != null ) {
                SDataAffect affectData = creator.GetAffect(affect_name);
                if ( affectData != null ) {
                    Affect_Damage affect = new Affect_Damage();

                    if ( affect != null ) {
                        affect.Init(creator, this, action_type, affectData, attack_dir, true);
                        base.AddAffect(affect);
                    }
                }
            }
        }
        
        /// <summary>
        /// Mirrors OnBack_Hold on receiving clients. The base hold avoids another RPC, the attacker
        /// is told to start its back attack, and the same 1.5-unit placement is applied from the
        /// sent pose.
        /// </summary>
        [PunRPC]
        void RPC_OnBack_Hold(PhotonPlayer player, Vector3 pos, Vector3 forward)
        {
            MoveController attacker = player.TagObject as MoveController;
            if ( attacker != null ) {
                if ( base.OnBack_Hold(attacker) == true ) {
                    attacker.StartBack_Attack(this);
        
                    cachedTransform.position = pos + (forward * 1.5f);
                    cachedTransform.forward = forward;
                }
            }                        
        }

        /// <summary>
        /// The attacker's back attack ends before this side releases, while backAttackBy is still
        /// set.
        /// </summary>
        [PunRPC]
        void RPC_OnBack_Release()
        {
            if ( backAttackBy != null ) {
                backAttackBy.EndBack_Attack();
            }

            base.OnBack_Release();
        }

        /// <summary>
        /// Mirrors a successful OnPart_Hold without its checks or RPC. It needs the sender's
        /// controller and a breakable part for the sent body part.
        /// </summary>
        [PunRPC]
        void RPC_OnPart_Hold(PhotonPlayer player, BMNet.BodyParts part_type)
        {
            MoveController attacker = player.TagObject as MoveController;
            if ( attacker != null ) {
                BreakablePart breakable_part = status.GetBreakablePart(part_type);
                if ( breakable_part != null ) {
                    if ( status != null ) {
                        status.EndGroggy();
                    }

                    Stop();
                    characterAnimation.Part_Hold(breakable_part);
                
                    partAttackBy = attacker;
                    partAttackBy.StartFatal_Attack(this, breakable_part);

                    breakable_part.gameObject.layer = LayerMask.NameToLayer("dummy");
                }
            }
        }

        /// <summary>
        /// FallDamage's result is cast to Affect_Damage so it can go through OnDie.
        /// </summary>
        [PunRPC]
        void RPC_FallDie()
        {
            OnDie((Affect_Damage)FallDamage());
        }

        /// <summary>
        /// Shows the guard skill's particle effect only; no guard logic runs here.
        /// </summary>
        [PunRPC]
        void RPC_ShowGuardSkill()
        {
            SDataSkill data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(BMNet.SkillType.SkillGuard);
            if ( data != null ) {
                data.ShowParticleEffect(this);
            }
        }

        /// <summary>
        /// Skipped when no CharacterAnimation child was found in Init.
        /// </summary>
        [PunRPC]
        void RPC_PlayGesture(int gesture_index)
        {
            if ( characterAnimation != null ) {
                characterAnimation.PlayGesture(gesture_index);
            }
        }

        /// <summary>
        /// Plays the parry animation on this copy so it matches the sender's successful parry.
        /// </summary>
        [PunRPC]
        void RPC_SuccessParry()
        {
            if ( characterAnimation != null ) {
                characterAnimation.Parry_Attack();
            }
        }

#endregion
    }
}
