/*
 * Serves as the shared base behaviour for characters: it sets up each character, runs the timed
 * effects on it, starts its actions, handles its death and pairs it with another character for
 * back attacks. Awake runs Init once to cache sibling components and tune the CharacterController,
 * and Start calls Reset, which is public so a pooled object can be reset on each spawn. Each
 * Update re-applies the held Affect objects, and CreateAction clones a named dummy and attaches an
 * ActionBase component chosen by action type. OnDie disables collision and then either decays the
 * body or explodes it with Exploder, and both routes end in OnEnd, which hands the object to its
 * spawner or the pool. Back attacks are a two-sided link: the attacker's backAttackTo and the
 * victim's backAttackBy are set and cleared together, and both sides hold still with a
 * LockPosition component.
 */
using UnityEngine;
using System.Collections.Generic;
using Exploder;
using SkillType = BMNet.SkillType;

namespace Ire
{
    public class MoveController : Photon.MonoBehaviour
    {
        /// <summary>
        /// Handed to the game manager in LoadAdditionalData when assigned, and dropped in
        /// OnDestroy.
        /// </summary>
        public MecanimEventData mecanimEventData;

        public GameObject audioPrefab;

        /// <summary>
        /// Exposed read-only through CurMoveSpeed; no method of this class assigns it.
        /// </summary>
        protected float curMoveSpeed;

        public float CurMoveSpeed
        {
            get { return curMoveSpeed; }
        }

        /// <summary>
        /// Cosine of backAttackAngle, computed once in Init; FindBackAttackTarget compares dot
        /// products against it, so with the default 30 degrees the threshold is about 0.866, and
        /// editing backAttackAngle later has no effect until Init runs again.
        /// </summary>
        protected float backAttackCos;

        /// <summary>
        /// The three death-effect prefabs are pre-registered with the particle pool in
        /// LoadAdditionalData, and OnDie spawns one of them at the "Center" dummy for Cut, Blast
        /// and Slash deaths.
        /// </summary>
        public Transform cutEffectPrefab;        
        public Transform blastEffectPrefab;
        public Transform slashEffectPrefab;
        /// <summary>
        /// The slash effect instance created in OnDie's Slash branch; it is attached to the body
        /// and then detached by SlashBody 1.2 seconds later.
        /// </summary>
        Transform slashEffect;

        /// <summary>
        /// An empty value means no id yet; GenerateGUID fills it only when empty, so an id assigned
        /// before Awake is kept.
        /// </summary>
        [HideInInspector]
        public string GUID = string.Empty;
        public float guardAngle = 90f;
        /// <summary>
        /// TryParry succeeds only when the angle between the attack direction and this character's
        /// forward exceeds this value.
        /// </summary>
        public float parryAngle = 90f;

        protected GameMgr gm;        
        protected PlayerHUD playerHUD;

        /// <summary>
        /// Set in Init and used by most methods without a null check, so they need Awake to have
        /// run first.
        /// </summary>
        protected Transform cachedTransform;
        public Transform CachedTransform
        {
            get { return cachedTransform; }
        }

        /// <summary>
        /// May be null; GetCenter and GetRadius then fall back to the transform pivot and zero.
        /// </summary>
        protected Collider cachedCollider;        

        protected CharacterAnimation characterAnimation;

        public CharacterAnimation CharacterAnimation
        {
            get { return characterAnimation; }
        }

        public float moveSpeed = 3.5f;

        /// <summary>
        /// Taken from AbilityCalculator on the first SetAbility, cleared in place on later resets,
        /// and handed back through RefundAbilityVariable in OnDestroy.
        /// </summary>
        protected Ability ability;
        public Ability Ability
        {
            get { return ability; }
        }

        protected int guardLevel;

        /// <summary>
        /// Action definitions keyed by action name; SetActionDatas empties the table and overrides
        /// fill it, and GetAction reads it.
        /// </summary>
        protected Dictionary<string, SDataAction> actionDatas = new Dictionary<string, SDataAction>();

        /// <summary>
        /// Running action components keyed by name; AddAniAction keeps the first entry for a name,
        /// and StartBodyAction refuses to start a name that is already present.
        /// </summary>
        protected Dictionary<string, ActionBase> aniActions = new Dictionary<string, ActionBase>();

        /// <summary>
        /// Affects whose first Apply did not complete; Update applies each one every frame until it
        /// reports completion.
        /// </summary>
        protected List<Affect> holdingAffects = new List<Affect>();        

        protected ElementType elementType = ElementType.None;
        public ElementType ElementType
        {
            get { return elementType; }
        }

        protected AbnormalType abnormalType = AbnormalType.None;
        public AbnormalType AbnormalType
        {
            get { return abnormalType; }
        }

        /// <summary>
        /// Stays -1 unless assigned outside Init and Reset; neither method changes it.
        /// </summary>
        protected int level = -1;
        public int Level
        {
            get { return level; }
        }

        protected HP hp;
        public HP HP
        {
            get { return hp; }
        }

        protected Stamina stamina;
        public Stamina Stamina
        {
            get { return stamina; }
        }

        protected Status status;
        public Status Status
        {
            get { return status; }
        }

        /// <summary>
        /// Write-only here; when set, OnEnd returns the object to this spawner instead of the pool,
        /// and Summon spawns through it.
        /// </summary>
        protected Spawner spawner;
        public Spawner Spawner
        {
            set { spawner = value; }
        }

        protected Decay decay;

        protected CharacterController characterController;
        public CharacterController CharacterController
        {
            get { return characterController; }
        }

        /// <summary>
        /// Last movement vector given to Move; it is forced to zero while the character is stunned
        /// or groggy.
        /// </summary>
        protected Vector3 speed = Vector3.zero;
        public Vector3 Speed
        {
            get { return speed; }
        }

        protected MoveController targetController;
        public MoveController TargetController
        {
            get { return targetController; }
        }

        /// <summary>
        /// IsTargetable requires this flag; Targetable() sets it back to true and cancels any
        /// pending Invoke of the same name.
        /// </summary>
        protected bool targetable = true;

        public float backAttackAngle = 30f;

        /// <summary>
        /// Starts false and is turned on only by EnableBack_Attack; Encounter and OnBack_Release
        /// clear it and schedule EnableBack_Attack after 5 or 10 seconds.
        /// </summary>
        protected bool backAttackable;
        public bool IsBackAttackable
        {
            get { return backAttackable; }
        }

        /// <summary>
        /// Set on the victim by OnBack_Hold to point at its attacker; OnDamage passes whether it is
        /// set on to the hit animation.
        /// </summary>
        protected MoveController backAttackBy;
        public MoveController BackAttackBy
        {
            get { return backAttackBy; }
        }

        /// <summary>
        /// Set on the attacker by StartBack_Attack to point at its victim; CreateAction's Back case
        /// uses it as the hit target.
        /// </summary>
        protected MoveController backAttackTo;
        public MoveController BackAttackTo
        {
            get { return backAttackTo; }
        }

        /// <summary>
        /// True on either side of a back-attack pair, which makes CheckIfBackAttack reject the
        /// character as a new victim.
        /// </summary>
        public bool IsBackAttacking
        {
            get
            {
                if (backAttackBy != null || backAttackTo != null)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// partAttackTo's owner becomes the hit target of Break actions in CreateAction; Reset and
        /// OnDie clear partAttackTo.
        /// </summary>
        protected MoveController partAttackBy;
        public MoveController PartAttackBy
        {
            get { return partAttackBy; }
        }

        protected BreakablePart partAttackTo;
        public BreakablePart PartAttackTo
        {
            get { return partAttackTo; }
        }

        /// <summary>
        /// CheckIfBackAttack refuses a target while either part-attack link is set.
        /// </summary>
        public bool IsPartAttacking
        {
            get
            {
                if (partAttackBy != null || partAttackTo != null)
                {
                    return true;
                }

                return false;
            }
        }

        protected TeamType teamType = TeamType.None;
        public TeamType TeamType
        {
            get { return teamType; }
            set { teamType = value; }
        }

        /// <summary>
        /// Accumulates deltaTime so that CheckGround probes the ground at most once per half
        /// second.
        /// </summary>
        protected float checkGroundTime;

        /// <summary>
        /// A y of float.MaxValue is the "not falling" marker; any other value is the position where
        /// the current fall began.
        /// </summary>
        protected Vector3 startFallingPoint = new Vector3(0, float.MaxValue, 0);
        public Vector3 StartFallingPoint
        {
            get { return startFallingPoint; }
        }
        public bool IsFalling
        {
            get
            {
                if (startFallingPoint.y != float.MaxValue) { return true; }
                return false;
            }
        }

        protected Transform decalShadow;

        public bool ragDollOnDie = true;
        public bool explodeOnDie = true;

        /// <summary>
        /// Original layers of the renderers that StartDecay moves to "dead"; EndDecay uses them to
        /// restore each layer.
        /// </summary>
        protected Dictionary<Renderer, int> saveRenderers = new Dictionary<Renderer, int>();

        /// <summary>
        /// Keeps an existing id, so calling this again after a respawn does not change identity.
        /// </summary>
        public void GenerateGUID()
        {
            if (GUID == string.Empty)
            {
                GUID = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Init runs once per component lifetime, so it only caches components and sets up values
        /// that do not change between spawns.
        /// </summary>
        protected virtual void Awake()
        {
            Init();
        }

        /// <summary>
        /// Reset runs after Init here; because it is public, a pooled character can be reset again
        /// without a new Awake.
        /// </summary>
        protected virtual void Start()
        {
            Reset();
        }

        #region ILoadAdditionalData

        /// <summary>
        /// Loads resources shared by all characters that use the same prefabs: mecanim event data
        /// goes to the game manager, one audio instance is kept per prefab name under a "Sounds"
        /// root, the death effects are added to the particle pool, and HP prepares its own
        /// particles.
        /// </summary>
        public virtual void LoadAdditionalData()
        {
            if (mecanimEventData != null)
            {
                var gm = Util.GetGameManager();
                if (gm != null)
                {
                    gm.AddMecanimEventData(mecanimEventData);
                }
            }

            // audio
            if (audioPrefab != null)
            {
                // Looks up the shared "Sounds" root and creates it on first use, so every
                // character's audio instance ends up under one object.
                var sounds = GameObject.Find("Sounds");
                if (sounds == null)
                {
                    sounds = new GameObject("Sounds");
                }

                if (sounds != null)
                {
                    var clone_audio_name = audioPrefab.name;
                    // The child's name is the key that prevents a second copy; two different audio
                    // prefabs with the same name would share one instance.
                    var clone_audio = sounds.transform.FindChild(clone_audio_name);
                    if (clone_audio == null)
                    {
                        var audio = GameObject.Instantiate(audioPrefab) as GameObject;
                        if (audio)
                        {
                            audio.name = clone_audio_name;
                            audio.transform.parent = sounds.transform;

                            var ac = audio.GetComponent<AudioController>();
                            // Only the instance created here gets UnloadAudioClipsOnDestroy, so
                            // its clips are released when that shared object is destroyed.
                            if (ac != null) { ac.UnloadAudioClipsOnDestroy = true; }
                        }
                    }
                }              
            }

            // particle effect
            if (cutEffectPrefab != null)
            {
                Pools.AddToParticlePool(this, cutEffectPrefab.gameObject);
            }

            if (blastEffectPrefab != null)
            {
                Pools.AddToParticlePool(this, blastEffectPrefab.gameObject);
            }

            if (slashEffectPrefab != null)
            {
                Pools.AddToParticlePool(this, slashEffectPrefab.gameObject);
            }
                        
            if (hp != null) { hp.SetParticlePrefabs(); }
        }

        #endregion

        /// <summary>
        /// Caches sibling and child components and configures physics once; gm is fetched here and
        /// later dereferenced without a check by Reset and OnDie.
        /// </summary>
        protected virtual void Init()
        {
            GenerateGUID();           

            cachedTransform = this.transform;

            cachedCollider = this.GetComponent<Collider>();

            hp = this.GetComponent<HP>();

            status = this.GetComponent<Status>();

            characterAnimation = this.GetComponentInChildren<CharacterAnimation>();
            // CharacterAnimation receives this controller before any Reset, so it can call back
            // into it from the start.
            if (characterAnimation != null) { characterAnimation.Init(this); }

            decay = this.GetComponent<Decay>();

            decalShadow = Util.FindRecursively(cachedTransform, "Shadow");
            // Lifts the decal shadow 0.08 above the pivot.
            if (decalShadow != null) { decalShadow.localPosition = new Vector3(0, 0.08f, 0); }             

            characterController = this.GetComponent<CharacterController>();
            if (characterController != null)
            {
                characterController.slopeLimit = 55;
                characterController.skinWidth = 0.1f;

                var center = characterController.center;
                // Centers the capsule so its bottom sits 0.1 above the pivot: with height 2 the
                // center is 1.1, so the bottom is at 1.1 - 1 = 0.1, which equals the skinWidth set
                // just above.
                center.y = (characterController.height) * 0.5f + 0.1f;
                characterController.center = center;                

                // Zero friction with the Minimum combine mode makes every contact resolve to zero
                // friction, whatever the other surface uses.
                characterController.material.staticFriction = 0;
                characterController.material.dynamicFriction = 0;
                characterController.material.frictionCombine = PhysicMaterialCombine.Minimum;              
            }

            gm = Util.GetGameManager();                        

            // Only the cosine is kept, so later comparisons use dot products of unit vectors
            // instead of angles.
            backAttackCos = Mathf.Cos(backAttackAngle * Mathf.Deg2Rad);
        }

        /// <summary>
        /// Returns a character to its spawn state: it makes everything visible again, drops
        /// leftover actions and affects, rebuilds ability and action data, and clears targets, back
        /// and part links, falling state and position locks.
        /// </summary>
        public virtual void Reset()
        {
            playerHUD = PlayerHUD.Instance;

            // Undoes OnExplosion, which hides every renderer after the body breaks apart.
            Util.SetActiveRecursively(cachedTransform, true);
            Util.SetRendererRecursively(cachedTransform, true);

            // Leftover actions and affects from a previous life are stopped before the ability and
            // action tables are rebuilt, so none of them runs against the new data.
            ClearAniActions();
            ClearAllAffects();

            SetAbility();
            SetActionDatas();

            if (characterAnimation != null) { characterAnimation.Reset(); }
                        
            SetSkinMaterial();

            if (hp != null)
            {
                // gm is dereferenced without a check here, so Reset relies on Init having found a
                // GameMgr.
                hp.SetBlinkMaterial(gm.hpBlinkIntensity);
                hp.CheckIfBerserker();
            }

            if (decay != null) { decay.Init(cachedTransform); }

            if (decalShadow != null)
            {
                // Shows the decal shadow only when real shadows are off or unsupported, so the two
                // never draw together.
                if (GameCore.UseShadow && SystemInfo.supportsShadows)
                {
                    decalShadow.gameObject.SetActive(false);
                }
                else
                {
                    decalShadow.gameObject.SetActive(true);
                }
            }

            if (characterController != null)
            {
                characterController.enabled = true;
                characterController.detectCollisions = true;
            }

            ClearTargetController();

            ResetBack_Attack();

            partAttackBy = null;
            partAttackTo = null;

            checkGroundTime = 0;

            StopFall();

            // Destroy is deferred to the end of the frame, so removing "BakeSkin" children while
            // walking the children by index does not shift the indices.
            int childCount = cachedTransform.childCount;
            for (var i = 0; i < childCount; i++)
            {
                var skin = cachedTransform.GetChild(i);
                if (string.Equals(skin.name, "BakeSkin"))
                {
                    Destroy(skin.gameObject);
                }
            }

            // Cancels any pending Targetable invoke and removes any position lock left from a
            // back, part, groggy or fatal state.
            Targetable();
            UnlockPosition();
        }

        protected virtual void SetSkinMaterial() { }        

        /// <summary>
        /// Stops nothing here; it only empties the collections and returns the Ability object to
        /// AbilityCalculator.
        /// </summary>
        protected virtual void OnDestroy()
        {
            holdingAffects.Clear();
            aniActions.Clear();

            mecanimEventData = null;
            audioPrefab = null;

            cutEffectPrefab = null;            
            blastEffectPrefab = null;
            slashEffectPrefab = null;
            slashEffect = null;

            actionDatas.Clear();

            AbilityCalculator.RefundAbilityVariable(ability);
        }        

        /// <summary>
        /// Override point; the base only obtains or clears the Ability object.
        /// </summary>
        protected virtual void SetAbility()
        {
            InitAbilityVariable();
        }

        /// <summary>
        /// Override point; the base leaves the table empty, so PlayAction and StartBodyAction find
        /// nothing until an override fills it.
        /// </summary>
        protected virtual void SetActionDatas()
        {
            actionDatas.Clear();
        }

        /// <summary>
        /// For every action with an AffectName, looks the affect up through GetAffect and
        /// initialises it for this controller; with the base GetAffect, which returns null, nothing
        /// happens.
        /// </summary>
        protected void SetAffects()
        {
            foreach (SDataAction act_data in actionDatas.Values)
            {
                if (act_data.AffectName != string.Empty)
                {
                    SDataAffect affect_data = GetAffect(act_data.AffectName);
                    if (affect_data != null)
                    {
                        affect_data.Init(this);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown name, and every caller checks for that.
        /// </summary>
        public SDataAction GetAction(string name)
        {
            SDataAction ret = null;

            if (actionDatas.TryGetValue(name, out ret))
            {
                return ret;
            }

            return null;
        }

        /// <summary>
        /// A character can be targeted only when it is marked targetable, alive, and not falling;
        /// hp must be present, because it is dereferenced without a check.
        /// </summary>
        public virtual bool IsTargetable()
        {
            if (targetable == false) { return false; }

            if (hp.IsAlive == false) { return false; }

            if (IsFalling) { return false; }

            return true;
        }

        public virtual void SetTargetController(MoveController target)
        {
            targetController = target;
        }

        public virtual void ClearTargetController()
        {
            targetController = null;
        }

        public virtual bool IsAiming()
        {
            return false;
        }

        public void ChangeStance()
        {
            if (characterAnimation != null) { characterAnimation.ChangeStance(); }
        }

        /// <summary>
        /// Dead characters skip affect processing entirely; RemoveAffect changes holdingAffects, so
        /// the loop walks a snapshot copy of the list.
        /// </summary>
        protected virtual void Update()
        {
            if (hp.IsAlive == false) { return; }

            var temp_pool = new List<Affect>(holdingAffects);
            var count = temp_pool.Count;
            for (var i = 0; i < count; i++)
            {
                Affect aff = temp_pool[i];
                var complete = aff.Apply();
                if (complete)
                {
                    RemoveAffect(aff);
                }
            }

            // Keeps the shadow decal pointing straight down in world space, whatever the
            // character's rotation.
            if (decalShadow != null) { decalShadow.rotation = Quaternion.Euler(90, 0, 0); }
        }        

        protected virtual void FixedUpdate() { }

        /// <summary>
        /// Throttled ground check: once more than 0.5 seconds have built up, a grounded controller
        /// ends any fall, and an airborne one that is not yet falling casts a sphere of half the
        /// controller radius down from its center, up to 10 units on the "ground" layer, and starts
        /// a fall only if nothing is hit.
        /// </summary>
        protected virtual void CheckGround()
        {
            checkGroundTime += Time.deltaTime;

            if (checkGroundTime > 0.5f)
            {
                if (characterController.isGrounded)
                {
                    if (IsFalling)
                    {
                        StopFall();
                    }
                }
                else
                {
                    if (IsFalling == false)
                    {                        
                        int layerMask = 1 << LayerMask.NameToLayer("ground");
                        RaycastHit hit;

                        Vector3 center = GetCenter();
                        float radius = characterController.radius * 0.5f;
                        // A short hop over ground within 10 units therefore does not count as a
                        // fall; only a drop with no ground within range does.
                        if (Physics.SphereCast(center, radius, Vector3.down, out hit, 10f, layerMask) == false)
                        {
                            StartFall();
                        }
                    }
                }             

                // The timer restarts after every probe, whether or not anything changed.
                checkGroundTime = 0.0f;
            }
        }

        /// <summary>
        /// Records where the fall began, which makes IsFalling true and IsTargetable false, and
        /// asks the game manager to ignore world collision for this collider.
        /// </summary>
        protected virtual void StartFall()
        {
            startFallingPoint = cachedTransform.position;

            if (gm != null) { gm.IgnoreWorldCollision(GetComponent<Collider>(), true); }
        }

        /// <summary>
        /// Restores the float.MaxValue marker and asks the game manager to stop ignoring world
        /// collision for this collider.
        /// </summary>
        protected virtual void StopFall()
        {
            startFallingPoint = new Vector3(0, float.MaxValue, 0);

            if (gm != null) { gm.IgnoreWorldCollision(GetComponent<Collider>(), false); }
        }

        /// <summary>
        /// Builds an undefendable Blast damage description in code rather than from action data and
        /// wraps it in an Affect_Fall whose source and target are both this controller; the caller
        /// must add the result, because nothing here applies it.
        /// </summary>
        protected Affect_Fall FallDamage()
        {
            SDataAffect fall_affect = new SDataAffect();
            if (fall_affect != null)
            {
                fall_affect.Type = AffectType.Damage;
                fall_affect.DestructionType = DestructionType.Blast;
                fall_affect.AttackRate = 10000;
                fall_affect.ElementRate = 10000;
                fall_affect.AbnormalRate = 10000;
                fall_affect.DefenseRate = 10000;
                fall_affect.NormalAttackLevel = 1;
                fall_affect.GuardAttackLevel = 1;
                fall_affect.Defensible = false;
                fall_affect.NumDot = 1;
                fall_affect.EffectName = string.Empty;
                fall_affect.EffectDummyName = string.Empty;

                Affect_Fall fall = new Affect_Fall();
                fall.Init(this, this, ActionType.Enclose, fall_affect, Vector3.zero, false);

                return fall;
            }

            return null;
        }

        /// <summary>
        /// The affect is looked up in this, the pushed character's, table by name and applied as
        /// damage with the pusher as its source; with the base GetAffect nothing happens.
        /// </summary>
        public void OnPushed(MoveController pusher, string push_affect)
        {
            SDataAffect affect_data = GetAffect(push_affect);
            if (affect_data != null)
            {
                Affect push = new Affect_Damage();
                push.Init(pusher, this, ActionType.Enclose, affect_data, Vector3.zero, false);

                AddAffect(push);
            }
        }

        public virtual void SetCommand(Vector3 move_input, Command cmd, bool is_playerinput) { }

        /// <summary>
        /// Always creates a new action, even if one with the same name is running; StartBodyAction
        /// is the variant that allows only one per name.
        /// </summary>
        public void PlayAction(string action_name)
        {
            if (hp.IsAlive == false) { return; }

            var action_data = GetAction(action_name);
            if (action_data != null)
            {
                CreateAction(action_data);
            }
        }

        /// <summary>
        /// Does nothing if an action with this name is already registered in aniActions, so a body
        /// action cannot stack.
        /// </summary>
        public void StartBodyAction(string action_name)
        {
            if (hp.IsAlive == false) { return; }

            if (aniActions.ContainsKey(action_name)) { return; }

            var action_data = GetAction(action_name);
            if (action_data != null)
            {
                CreateAction(action_data);
            }
        }

        /// <summary>
        /// Destroys the running action but leaves its entry in the table; entries leave aniActions
        /// only through RemoveAniAction or ClearAniActions.
        /// </summary>
        public void EndBodyAction(string action_name)
        {
            if (aniActions.Count <= 0) { return; }

            ActionBase action = null;
            if (aniActions.TryGetValue(action_name, out action) == false) {  return; }

            if (action != null)
            {
                action.Destroy();
            }
        }

        /// <summary>
        /// Clones the dummy named by ProjectileName and attaches the component for the action type,
        /// aimed at targetController by default; attached kinds stay under the dummy's parent,
        /// thrown or fired kinds go to the scene root, and a clone that got no component is
        /// destroyed and null is returned.
        /// </summary>
        public virtual ActionBase CreateAction(SDataAction action_data)
        {
            if (hp.IsAlive == false) { return null; }

            if (action_data == null) { return null; }            

            // characterAnimation is dereferenced without a check, so a character without
            // CharacterAnimation cannot create actions.
            Transform dummy = characterAnimation.GetDummyObject(action_data.ProjectileName);
            if (dummy != null)
            {
                // The clone is created at the scene root, so each case reassigns parent and scale:
                // attached kinds copy the dummy's local scale after reparenting, and detached
                // kinds take the dummy's world scale so they keep their on-screen size.
                var projectile_tr = Object.Instantiate(dummy, dummy.position, dummy.rotation) as Transform;
                if (projectile_tr != null)
                {
                    var projectile = projectile_tr.gameObject;
                    projectile.SetActive(true);

                    MoveController hit_target = targetController;                    
                    ActionBase action = null;

                    switch (action_data.Type)
                    {
                        case ActionType.Body:
                            projectile_tr.parent = dummy.parent;
                            projectile_tr.localScale = dummy.localScale;
                            action = projectile.AddComponent<BodyAction>();
                            break;

                        case ActionType.Break:
                            projectile_tr.parent = dummy.parent;
                            projectile_tr.localScale = dummy.localScale;

                            // Break actions hit the owner of the part currently being attacked;
                            // with no part or no owner, no component is added and the clone is
                            // destroyed.
                            hit_target = (partAttackTo != null) ? partAttackTo.GetOwner() : null;
                            if (hit_target != null)
                            {
                                action = projectile.AddComponent<BreakAction>();
                            }
                            break;

                        // Back actions exist only during an active back attack, and they hit that
                        // victim rather than targetController.
                        case ActionType.Back:
                            if (backAttackTo != null)
                            {
                                projectile_tr.parent = dummy.parent;
                                projectile_tr.localScale = dummy.localScale;

                                hit_target = backAttackTo;
                                if (hit_target != null)
                                {
                                    action = projectile.AddComponent<BackAction>();
                                }
                            }
                            break;

                        case ActionType.Shot:
                            projectile_tr.parent = null;
                            projectile_tr.localScale = dummy.lossyScale;
                            action = projectile.AddComponent<ShotAction>();
                            break;

                        case ActionType.Throw:
                            projectile_tr.parent = null;
                            projectile_tr.localScale = dummy.lossyScale;
                            action = projectile.AddComponent<ThrowAction>();
                            break;

                        case ActionType.Homming:
                            projectile_tr.parent = null;
                            projectile_tr.localScale = dummy.lossyScale;
                            action = projectile.AddComponent<HommingAction>();
                            break;

                        case ActionType.Floor:
                            projectile_tr.parent = null;
                            projectile_tr.localScale = dummy.lossyScale;
                            action = projectile.AddComponent<FloorAction>();
                            break;

                        case ActionType.Gesture:
                            projectile_tr.parent = dummy.parent;
                            projectile_tr.localScale = dummy.localScale;
                            action = projectile.AddComponent<GestureAction>();
                            break;

                        case ActionType.Enclose:
                            projectile_tr.parent = dummy.parent;
                            projectile_tr.localScale = dummy.localScale;

                            if (action_data.Target == Target.ToMe)
                            {
                                // A self-targeted enclose shrinks to a local scale of 0.1.
                                projectile_tr.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                            }                            
                            action = projectile.AddComponent<EncloseAction>();
                            break;

                        default:
                            break;
                    }

                    if (action != null)
                    {
                        action.Init(this, hit_target, action_data);
                    }
                    else
                    {
                        // Removes a clone that ended up without a component, such as a Break with
                        // no part or a Back with no victim.
                        Object.Destroy(projectile);
                    }

                    return action;
                }
            }

            return null;
        }

        /// <summary>
        /// The first registration for a name wins; later ones are ignored.
        /// </summary>
        public void AddAniAction(string action_name, ActionBase action)
        {
            if (aniActions.ContainsKey(action_name)) { return; }

            aniActions.Add(action_name, action);
        }

        public void RemoveAniAction(string action_name)
        {
            if (aniActions.ContainsKey(action_name) == false) { return; }

            aniActions.Remove(action_name);
        }

        /// <summary>
        /// Destroys every running action and then empties the table; it walks a copy so that any
        /// change to aniActions during Destroy does not break the walk.
        /// </summary>
        public void ClearAniActions()
        {
            List<ActionBase> temp_list = new List<ActionBase>(aniActions.Values);
            int count = temp_list.Count;
            for (int i = 0; i < count; i++)
            {
                temp_list[i].Destroy();
            }

            aniActions.Clear();
        }

        /// <summary>
        /// Applies a new affect at once: one that finishes on its first Apply, or that kills this
        /// character, is stopped immediately, and only one that is still running is held for
        /// Update; dead characters ignore new affects.
        /// </summary>
        public virtual void AddAffect(Affect affect)
        {
            if (hp.IsAlive == false) { return; }

            bool complete_affect = affect.Apply();
            if (complete_affect || hp.IsAlive == false)
            {
                affect.Stop();
            }
            else
            {
                holdingAffects.Add(affect);
            }
        }

        /// <summary>
        /// Stop runs only for affects this controller holds, so calling it twice or with a foreign
        /// affect has no effect.
        /// </summary>
        public void RemoveAffect(Affect affect)
        {
            if (holdingAffects.Contains(affect))
            {
                affect.Stop();
                holdingAffects.Remove(affect);
            }
        }

        /// <summary>
        /// Stops every held affect before emptying the list.
        /// </summary>
        protected void ClearAllAffects()
        {
            int count = holdingAffects.Count;
            for (var i = 0; i < count; i++)
            {
                holdingAffects[i].Stop();
            }

            holdingAffects.Clear();
        }

        /// <summary>
        /// Stops every held affect except PowerUp and DefenseUp ones and skips null entries; it
        /// does not change the list itself.
        /// </summary>
        protected void ClearAbnormalAffects()
        {
            int count = holdingAffects.Count;
            for (var i = 0; i < count; i++)
            {
                Affect aff = holdingAffects[i];
                if (aff != null)
                {
                    AffectType aff_type = aff.GetAffectType();
                    switch (aff_type)
                    {
                        case AffectType.PowerUp:
                        case AffectType.DefenseUp:
                            continue;

                        default: break;
                    }

                    aff.Stop();
                }
            }
        }

        /// <summary>
        /// Override point; the base returns null, so SetAffects and OnPushed do nothing until an
        /// override supplies affect data.
        /// </summary>
        public virtual SDataAffect GetAffect(string name)
        {
            return null;
        }

        /// <summary>
        /// Delegates to CharacterAnimation, which resolves the dummy name; returns null without an
        /// animation component.
        /// </summary>
        public Transform CreateParticle(Transform prefab, string dummy_name = "", bool attach = false)
        {
            if (characterAnimation != null)
            {
                return characterAnimation.CreateParticle(prefab, dummy_name, attach);
            }

            return null;
        }

        public virtual int TryGuard(Vector3 attack_dir)
        {
            return 0;
        }

        /// <summary>
        /// Needs a non-zero direction and a positive Parry ability: if attack_dir points the way
        /// the character faces, the angle is 0 and parry fails; if it points straight against the
        /// facing, the angle is 180 and, with the default parryAngle of 90, parry succeeds.
        /// </summary>
        public virtual bool TryParry(Vector3 attack_dir)
        {            
            if (ability == null) { return false; }

            if (attack_dir != Vector3.zero)
            {                 
                if (ability.Parry > 0)
                {
                    float angle = Vector3.Angle(attack_dir, cachedTransform.forward);
                    if (Mathf.Abs(angle) > parryAngle)
                    {
                        return true;
                    }
                }
            }            

            return false;
        }

        /// <summary>
        /// On a valid parry, pushes the attacker with its own "Push2" affect, turns this character
        /// toward the attacker on the horizontal plane, and plays the parry-attack animation; it
        /// returns false for dead, animation-less or non-parrying characters.
        /// </summary>
        public virtual bool OnSuccessParry(MoveController attacker)
        {
            if (hp == null || hp.IsAlive == false)
            {
                return false;
            }

            if (characterAnimation == null)
            {                
                return false;
            }           

            var parry = ability.Parry;
            if (parry <= 0)
            { 
                return false; 
            }

            attacker.OnPushed(this, "Push2");

            // look attacker
            Vector3 to_me = attacker.CachedTransform.position - cachedTransform.position;
            // Flattening y keeps the turn to a yaw, so the character does not tilt toward a higher
            // or lower attacker.
            to_me.y = 0;
            cachedTransform.forward = to_me.normalized;

            characterAnimation.Parry_Attack();

            return true;
        }

        public virtual void OnHit(Affect_Damage affect)
        {

        }

        /// <summary>
        /// Reports the death to the HUD only once GameCore is initialised.
        /// </summary>
        public void CauseOfDeath(Affect affect)
        {
            if (GameCore.IsInitialized == false)
            {                
                return;
            }

            if (playerHUD != null) { playerHUD.CauseOfDeath(this, affect); }
        }

        public virtual void OnKillPlayer(PlayerController player, Affect_Damage affect)
        {

        }

        /// <summary>
        /// Reacts to controller contacts by layer name: it pushes loose breakable rigidbodies and
        /// stops movement against walls while a hit reaction plays.
        /// </summary>
        protected virtual void OnControllerColliderHit(ControllerColliderHit hit)
        {            
            int layer = hit.gameObject.layer;
            string layer_name = LayerMask.LayerToName(layer);
            switch (layer_name)
            {
                case "breakable":
                    {
                        Rigidbody body = hit.collider.attachedRigidbody;
                        if (body == null || body.isKinematic) { break; }

                        // Contacts while moving steeply downward, such as landing on the object,
                        // do not push it.
                        if (hit.moveDirection.y < -0.3f) { break; }

                        Vector3 push_dir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
                        // The push is horizontal at twice the move direction: a move direction of
                        // (1, 0, 0) gives a velocity of (2, 0, 0).
                        body.velocity = push_dir * 2.0f;                        
                    }
                    break;

                case "wall":
                    {
                        if (characterAnimation != null && characterAnimation.IsHitState())
                        {
                            Move(Vector3.zero);
                        }
                    }
                    break;

                default: break;
            }            
        }

        /// <summary>
        /// Health takes the damage first; only a survivor goes on to status effects and, unless
        /// groggy, a hit reaction whose step comes from status and which is told whether a back
        /// attacker holds this character.
        /// </summary>
        public virtual void OnDamage(Affect_Damage affect)
        {   
            if (hp != null)
            { 
                hp.OnDamage(affect, gm.IsSuspend); 
            }

            if (hp.IsAlive == false) { return; }

            if (status != null)
            {
                status.OnDamage(affect);

                if (status.IsGroggy == false)
                {
                    int hit_step = status.GetHitStep(affect);
                    characterAnimation.Hit(affect, hit_step, backAttackBy != null);
                }
            }
        }

        /// <summary>
        /// Shuts the character out of play and then picks a death presentation from the damage's
        /// destruction type; the Cut, Blast and Slash break-up paths need gm.Explosive,
        /// explodeOnDie and GameCore.UseGore, and otherwise fall back to the die animation and
        /// decay.
        /// </summary>
        public virtual void OnDie(Affect_Damage affect)
        {
            // The "dead" layer and disabled collision detection take the body out of contacts
            // before any animation or explosion starts.
            gameObject.layer = LayerMask.NameToLayer("dead");

            if (characterController != null) { characterController.detectCollisions = false; }

            if (status != null) { status.OnDie(); }

            // An attacker releases its victim; a victim or an unlinked character only clears its
            // own links.
            if (backAttackTo != null) { EndBack_Attack(); }
            else { ResetBack_Attack(); }

            if (partAttackTo != null) { EndPart_Attack(); }
            partAttackTo = null;

            checkGroundTime = 0;

            ClearAniActions();

            ClearAllAffects();

            if (decalShadow != null) { decalShadow.gameObject.SetActive(false); }
            
            switch (affect.GetDestructionType())
            {
                // None skips the die animation and goes straight to decay.
                case DestructionType.None:
                    {
                        StartDecay();
                    }
                    break;

                case DestructionType.Normal:
                    {
                        if (characterAnimation != null) { characterAnimation.Die(); }

                        StartDecay();
                    }
                    break;

                case DestructionType.Cut:
                    {
                        if (gm.Explosive != null && explodeOnDie && GameCore.UseGore)
                        {
                            if (characterAnimation != null) { characterAnimation.ClearDummyChild(); }

                            // The tag is set before Explode is called, the same order the Slash
                            // path follows in SlashBody.
                            gameObject.tag = "Exploder";

                            Vector3 hit_point = cachedTransform.position;
                            gm.Explosive.Explode(DestructionType.Cut, hit_point, Vector3.zero, new ExploderObject.OnExplosion(OnExplosion));

                            if (cutEffectPrefab != null)
                            {
                                var cut_effect = CreateParticle(cutEffectPrefab, "Center");
                                if (cut_effect != null)
                                {
                                    cut_effect.forward = affect.GetHitDirection();
                                }
                            }

                            // Despawning waits for the explosion's deactivate timeout, so the
                            // object is not recycled while its fragments are still live.
                            Invoke("OnEnd", gm.Explosive.DeactivateTimeout);
                        }
                        else
                        {
                            if (characterAnimation != null) { characterAnimation.Die(); }

                            StartDecay();
                        }
                    }
                    break;

                case DestructionType.Blast:
                    {
                        if (gm.Explosive != null && explodeOnDie && GameCore.UseGore)
                        {
                            if (characterAnimation != null) { characterAnimation.ClearDummyChild(); }

                            gameObject.tag = "Exploder";

                            Vector3 hit_point = cachedTransform.position;
                            // The blast pushes away from the hit direction and upward: a hit
                            // direction of (0, 0, 1) gives (0, 1, -1).
                            Vector3 blast_dir = -affect.GetHitDirection() + Vector3.up;
                            gm.Explosive.Explode(DestructionType.Blast, hit_point, blast_dir, new ExploderObject.OnExplosion(OnExplosion));

                            if (blastEffectPrefab != null)
                            {
                                var bomb_effect = CreateParticle(blastEffectPrefab, "Center");
                                if (bomb_effect != null)
                                {
                                    bomb_effect.forward = affect.GetHitDirection();
                                }
                            }

                            Invoke("OnEnd", gm.Explosive.DeactivateTimeout);
                        }
                        else
                        {
                            if (characterAnimation != null) { characterAnimation.Die(); }

                            StartDecay();
                        }
                    }
                    break;

                case DestructionType.Slash:
                    {
                        if (gm.Explosive != null && explodeOnDie && GameCore.UseGore)
                        {
                            if (characterAnimation != null) { characterAnimation.Die(); }
                            
                            if (slashEffectPrefab != null)
                            {
                                slashEffect = CreateParticle(slashEffectPrefab, "Center", true);
                                if (slashEffect != null)
                                {
                                    slashEffect.forward = affect.GetHitDirection();
                                }
                            }

                            // Slash plays the die animation with an attached slash effect first,
                            // and the body breaks apart 1.2 seconds later in SlashBody.
                            Invoke("SlashBody", 1.2f);
                        }
                        else
                        {
                            if (characterAnimation != null) { characterAnimation.Die(); }

                            StartDecay();
                        }
                    }
                    break;

                default: break;
            }
        }

        /// <summary>
        /// Invoked by name from OnDie; detaching the slash effect keeps it in the scene when the
        /// body's renderers are hidden, and it is turned upright.
        /// </summary>
        void SlashBody()
        {
            if (slashEffect != null)
            {
                slashEffect.parent = null;

                slashEffect.transform.up = Vector3.up;
            }

            if (characterAnimation != null) { characterAnimation.ClearDummyChild(); }

            gameObject.tag = "Exploder";

            Vector3 hit_point = cachedTransform.position;
            gm.Explosive.Explode(DestructionType.Slash, hit_point, Vector3.zero, new ExploderObject.OnExplosion(OnExplosion));

            Invoke("OnEnd", gm.Explosive.DeactivateTimeout);
        }

        /// <summary>
        /// Exploder callback; once the explosion finishes, every fragment FragmentPool reports
        /// active gets light probes and a -90 degree turn about X and, if a Decay is present, a
        /// Dissolve configured from it, and then the intact body's renderers are hidden until Reset
        /// shows them again.
        /// </summary>
        public virtual void OnExplosion(float timeMS, ExploderObject.ExplosionState state)
        {
            switch (state)
            {
                case ExploderObject.ExplosionState.ExplosionFinished:
                    {
                        var fragments = FragmentPool.Instance.GetActiveFragments();
                        var count = fragments.Count;
                        for (var i = 0; i < count; i++)
                        {
                            var fragment = fragments[i];
                            fragment.meshRenderer.useLightProbes = true;
                            fragment.transform.Rotate(new Vector3(1f, 0f, 0), -90f);

                            if (decay != null)
                            {
                                var dissolve = fragment.gameObject.GetComponent<Dissolve>();
                                if (dissolve == null)
                                {
                                    // A Dissolve is added only when missing, so a fragment reused
                                    // from the pool keeps one component whose settings are
                                    // overwritten.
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

                default:
                    break;
            }
        }                

        /// <summary>
        /// Moves each valid mesh or skinned renderer's object to the "dead" layer and records its
        /// original layer; without a Decay component the body ends at once through EndDecay.
        /// </summary>
        protected void StartDecay()
        {
            saveRenderers.Clear();

            var rends = GetComponentsInChildren<Renderer>();
            var count = rends.Length;
            for (var i = 0; i < count; i++)
            {
                Renderer rend = rends[i];
                if (Util.IsValidRenderer(rend) == false) { continue; }
                
                if (rend is MeshRenderer || rend is SkinnedMeshRenderer)
                {
                    saveRenderers.Add(rend, rend.gameObject.layer);
                    rend.gameObject.layer = LayerMask.NameToLayer("dead");
                }
            }

            if (decay != null)
            {
                decay.StartDecay();
            }
            else
            {
                EndDecay();
            }
        }

        /// <summary>
        /// Ends any decay, puts each recorded renderer object back on its original layer (renderers
        /// not recorded are left alone), and finishes through OnEnd.
        /// </summary>
        protected void EndDecay()
        {
            if (decay != null)
            {
                decay.End();
            }

            var rends = GetComponentsInChildren<Renderer>();
            var count = rends.Length;
            for (var i = 0; i < count; i++)
            {
                var rend = rends[i];
                if (saveRenderers.ContainsKey(rend))
                {
                    rend.gameObject.layer = saveRenderers[rend];
                }
            }

            OnEnd();
        }

        /// <summary>
        /// With a spawner, the spawner is told the object ended; otherwise the object goes back to
        /// the pool.
        /// </summary>
        protected virtual void OnEnd()
        {
            if (spawner != null)
            {
                spawner.OnSpawnedEnd();
            }
            else
            {
                Pools.Despawn(this.gameObject);
            }
        }

        /// <summary>
        /// Also invoked by name; cancelling any pending call keeps a scheduled Targetable from
        /// running again later.
        /// </summary>
        protected void Targetable()
        {
            targetable = true;

            if (IsInvoking("Targetable"))
            {
                CancelInvoke("Targetable");
            }

        }

        /// <summary>
        /// "Me" summons at this character's position, "Player" at the local player's if there is
        /// one, and any other option at the world origin; without a spawner, nothing is summoned.
        /// </summary>
        public virtual void Summon(string pos_option)
        {
            if (spawner != null)
            {
                Vector3 pos = Vector3.zero;
                switch (pos_option)
                {
                    case "Me":
                        spawner.Summon(cachedTransform.position); break;

                    case "Player":
                        if (gm != null && gm.LocalPlayer != null)
                        {
                            spawner.Summon(gm.LocalPlayer.CachedTransform.position);
                        }
                        break;

                    default: spawner.Summon(pos); break;
                }                
            }
        }

        public virtual void MakeStun(float hold_time) { }
        public virtual void ReleaseStun() { }

        public virtual bool StartSkillCoolTime(Command cmd, float cool_time = 0f) { return false; }

        /// <summary>
        /// Only records the movement vector; a stunned or groggy character always gets zero.
        /// </summary>
        public virtual void Move(Vector3 move)
        {
            if (status != null)
            {
                if (status.IsAbnormalActivate(AbnormalType.Stun) || status.IsGroggy)
                {
                    speed = Vector3.zero;
                    return;
                }
            }

            speed = move;
        }

        public virtual void Stop() { }

        public virtual void Teleport(float max_angle, float distance) { }

        /// <summary>
        /// Reduces the recovery by the ResumeRate skill value scaled by 0.0001: a resume of 10 with
        /// a skill value of 2000 loses 10 * 0.2 = 2 and passes 8 to Stamina.Resume.
        /// </summary>
        public virtual bool ResumeStamina(float resume)
        {
            if (stamina != null)
            {
                float stamina_resume = resume;
                
                // check skill resume rate 
                {
                    float resume_rate = stamina_resume * (ability.GetSkillValue(SkillType.ResumeRate) * 0.0001f);
                    stamina_resume -= resume_rate;
                }

                return stamina.Resume(stamina_resume);
            }

            return false;
        }

        /// <summary>
        /// Adds the full maxHealth amount through AddHP.
        /// </summary>
        public virtual void RecoverHP()
        {
            if (hp != null)
            {
                float max_hp = hp.maxHealth;

                hp.AddHP(max_hp);
            }
        }
        
        /// <summary>
        /// Lengthens the invincible time by the ExtendInvincible skill value scaled by 0.001: a
        /// delay of 1 with a skill value of 500 gives 1.5; dead characters get none.
        /// </summary>
        public void Invincible(float delay)
        {
            if (hp != null && hp.IsAlive)
            {
                float invincible = delay;                
                invincible += ability.GetSkillValue(SkillType.ExtendInvincible) * 0.001f;

                hp.Invincible(invincible);
            }
        }

        public float GetAttackPower()
        {
            return AbilityCalculator.GetAttackPower(ability);
        }

        /// <summary>
        /// Returns a bonus only while alive at or below 30% normalized HP, such as 25 of 100;
        /// otherwise 0.
        /// </summary>
        public float GetBerserkerPower()
        {
            if (hp != null && ability != null && hp.IsAlive)
            {
                if (hp.NormalizedHP <= 0.3f)
                {
                    return AbilityCalculator.GetBerserker(ability);
                }                
            }

            return 0f;
        }

        /// <summary>
        /// This and the following ability getters return 0 when there is no Ability object.
        /// </summary>
        public float GetDefensePower()
        {            
            if (ability != null)
            {
                return AbilityCalculator.GetDefensePower(ability);
            }

            return 0f;
        }

        public int GetCriticalRate()
        {
            if (ability != null)
            {
                return AbilityCalculator.GetCriticalRate(ability);
            }

            return 0;
        }

        public float GetElementPower()
        {
            if (ability != null)
            {
                return AbilityCalculator.GetElementPower(elementType, ability);
            }
            
            return 0f;
        }

        public float GetElementResist(ElementType attack_element)
        {
            if (ability != null)
            {
                return AbilityCalculator.GetResist(attack_element, ability);
            }

            return 0f;
        }

        public float GetAbnormalPower()
        {
            if (ability != null)
            {
                return AbilityCalculator.GetAbnormalPower(abnormalType, ability);
            }

            return 0f;
        }

        public float GetAbnormalImmune(AbnormalType attack_abnormal)
        {
            if (ability != null)
            {
                return AbilityCalculator.GetAbnormalImmune(attack_abnormal, ability);
            }

            return 0f;
        }

        public virtual float GetForce()
        {
            return 0f;
        }

        /// <summary>
        /// Blocks back attacks for 5 seconds after an encounter; if they are already blocked, no
        /// new re-enable is scheduled.
        /// </summary>
        public virtual void Encounter()
        {
            if (backAttackable)
            {
                backAttackable = false;
                Invoke("EnableBack_Attack", 5f);
            }
        }

        public virtual void Patrol(GameObject[] patrol_points) { }

        /// <summary>
        /// Victim side of a back attack: it stops moving, stops held stun affects, records the
        /// attacker and locks its position; a dead victim or a null attacker refuses the hold.
        /// </summary>
        protected virtual bool OnBack_Hold(MoveController attacker)
        {
            if (hp.IsAlive == false)
            {
                return false;
            }

            Stop();

            var count = holdingAffects.Count;
            for (var i = 0; i < count; i++)
            {
                var aff = holdingAffects[i];
                if (aff is Affect_Stun)
                {
                    aff.Stop();
                }
            }
            
            backAttackBy = attacker;
            if (backAttackBy == null) { return false; }

            LockPosition();

            return true;
        }

        /// <summary>
        /// Victim side of ending a back attack: it clears both links and then blocks new back
        /// attacks for 10 seconds, an order that matters because ResetBack_Attack cancels pending
        /// EnableBack_Attack calls; a dead victim skips the release animation and the unlock.
        /// </summary>
        protected virtual void OnBack_Release()
        {
            ResetBack_Attack();

            backAttackable = false;
            Invoke("EnableBack_Attack", 10f);

            if (hp.IsAlive == false) { return; }            

            if (characterAnimation != null) { characterAnimation.Back_Release(); }

            UnlockPosition();
        }

        /// <summary>
        /// Invoked only by name, from Encounter and OnBack_Release.
        /// </summary>
        void EnableBack_Attack()
        {
            backAttackable = true;
        }

        /// <summary>
        /// Attacker side: if the target accepts the hold, the attacker records it, stops, and snaps
        /// to the ground point one unit behind it, facing the same way; a target at the origin
        /// facing +z puts the attacker under (0, 0, -1) facing +z, and both sides then hold a
        /// position lock.
        /// </summary>
        public virtual bool StartBack_Attack(MoveController target)
        {
            if (target.OnBack_Hold(this))
            {
                backAttackTo = target;
                Stop();
                if (backAttackTo == null) { return false; }

                // move to back target (back attack position) ground only
                cachedTransform.position = Util.GetGroundContact(backAttackTo.CachedTransform.position - (backAttackTo.CachedTransform.forward * 1.0f));
                cachedTransform.forward = backAttackTo.CachedTransform.forward;

                LockPosition();                

                return true;
            }

            return false;
        }

        /// <summary>
        /// The victim is released before the attacker clears its own links, because OnBack_Release
        /// is reached through backAttackTo.
        /// </summary>
        public virtual void EndBack_Attack()
        {
            if (backAttackTo == null) { return; }

            backAttackTo.OnBack_Release();

            ResetBack_Attack();

            if (hp.IsAlive == false) { return; }

            UnlockPosition();
        }

        /// <summary>
        /// Cancels any pending re-enable, clears both links and zeroes movement through Move.
        /// </summary>
        protected void ResetBack_Attack()
        {
            if (IsInvoking("EnableBack_Attack"))
            {
                CancelInvoke("EnableBack_Attack");
            }

            backAttackBy = null;
            backAttackTo = null;

            Move(Vector3.zero);
        }

        public virtual bool TryBackAttack(MoveController target) { return false; }

        /// <summary>
        /// Looks for hostile characters within 2 units, skipping those that fail CheckIfBackAttack
        /// or are within 0.5 units; a candidate must lie within backAttackAngle of this character's
        /// facing and face almost the same way, and among those the smallest facing dot wins,
        /// rather than the nearest by distance.
        /// </summary>
        public MoveController FindBackAttackTarget()
        {            
            int target_layers = GetHostileLayers();
            // The base GetHostileLayers returns 0, so without an override no search runs and null
            // is returned.
            if (target_layers > 0)
            {
                float nearest_dot = float.MaxValue;
                MoveController nearest_target = null;

                Collider[] hit_list = Physics.OverlapSphere(cachedTransform.position, 2.0f, target_layers);
                int hit_size = hit_list.Length;
                for (var hit_index = 0; hit_index < hit_size; hit_index++)
                {
                    var hit = hit_list[hit_index];
                    var target = hit.GetComponent<MoveController>();
                    if (target != null)
                    {
                        var target_tr = target.CachedTransform;

                        if (CheckIfBackAttack(target) == false) { continue; }

                        if (Vector3.Distance(target_tr.position, cachedTransform.position) <= 0.5f) { continue; }

                        // nearest target check
                        {
                            // A target straight ahead gives a dot of 1; at the default 30 degrees,
                            // anything wider than about 30 degrees off-center falls below 0.866
                            // and is skipped.
                            float wings_dot = Vector3.Dot(cachedTransform.forward, (target_tr.position - cachedTransform.position).normalized);
                            if (wings_dot > backAttackCos)
                            {
                                // Equal facings give 1, and a target facing this character gives
                                // -1, so only targets turned away pass.
                                float back_dot = Vector3.Dot(cachedTransform.forward, target_tr.forward);
                                if (back_dot > backAttackCos && back_dot < nearest_dot)
                                {                                    
                                    nearest_target = target;
                                    nearest_dot = back_dot;
                                }
                            }
                        }
                    }
                }

                return nearest_target;
            }

            return null;
        }

        /// <summary>
        /// A target qualifies only if it has HP, is alive and not invincible, is not groggy or
        /// untouchable, is in no back or part attack, and currently allows back attacks.
        /// </summary>
        protected bool CheckIfBackAttack(MoveController target)
        {            
            if (target.IsPartAttacking) { return false; }

            if (target.IsBackAttacking == true || target.IsBackAttackable == false) { return false; }

            if (target.hp != null)
            {
                if (target.hp.IsAlive == false) { return false; }

                if (target.hp.IsInvincible) { return false; }
            }
            else { return false; }

            if (target.status != null && target.status.IsGroggy) { return false; }            

            if (target.CharacterAnimation.IsUntouchable()) { return false; }

            return true;
        }

        public virtual void WarnAttack(MoveController from, Command cmd) { }

        public virtual void SetCollider(bool enable) { }

        public virtual void NotEnoughStamina() { }

        public virtual void TryPartAttack(MoveController target, BreakablePart breakable_part) { }

        /// <summary>
        /// Override point; the base always refuses a part hold.
        /// </summary>
        public virtual bool OnPart_Hold(MoveController attacker, BreakablePart breakable_part)
        {
            return false;
        }

        public virtual void OnPart_Release(BreakablePart breakable_part)
        {
            UnlockPosition();
        }

        public virtual void MakeGroggy(float hold_time)
        {
            LockPosition();
        }

        public virtual void ReleaseGroggy()
        {
            UnlockPosition();
        }

        public virtual void OnPart_Hit(BreakablePart breakable_part) { }

        public virtual void OnMakeFatal(MoveController target) { }

        public virtual void StartFatal_Attack(MoveController target, BreakablePart breakable_part)
        {
            LockPosition();
        }

        public virtual void StartPart_Attack(BreakablePart breakable_part)
        {
            LockPosition();
        }

        public virtual void EndPart_Attack()
        {
            UnlockPosition();            
        }

        public virtual void ZoomInCamera(float in_speed, float distance, bool focus_player)
        {

        }

        public virtual void ZoomOutCamera(float out_speed) { }

        public virtual void OnPlayerSuccess() { }

        public virtual void OnPlayerFail() { }

        public virtual void OnHPOrbPickup(float recover) { }

        /// <summary>
        /// Plays the UseOneMore skill's particle effect on this character when the player skill
        /// manager has that skill.
        /// </summary>
        public virtual void UseExtraLife()
        {
            var skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(SkillType.UseOneMore);
            if (skill != null)
            {                
                skill.ShowParticleEffect(this);
            }
        }
        #region Attribute (GAEM LOGIC에 사용되는 함수들)

        /// <summary>
        /// Center of the collider's world bounds when there is a collider, else the pivot.
        /// </summary>
        public Vector3 GetCenter()
        {
            if (cachedCollider != null)
            {
                return cachedCollider.bounds.center;
            }

            return cachedTransform.position;
        }

        /// <summary>
        /// Half of the world-axis bounds width along x, so a rotated or stretched collider reports
        /// the box around it rather than its own radius.
        /// </summary>
        public float GetRadius()
        {
            if (cachedCollider != null)
            {
                return cachedCollider.bounds.extents.x;
            }

            return 0f;
        }

        public virtual int GetHostileLayers() { return 0; }

        public virtual void SetAbnormalHPGauge(AbnormalType type) { }

        /// <summary>
        /// Returns float.MaxValue without a target, so "closer than" checks fail naturally.
        /// </summary>
        public float GetTargetDistance()
        {
            return (targetController != null) ? Util.GetDistanceBetweenController(this, targetController) : float.MaxValue;
        }

        public virtual void SetCombo(ComboType combo_type, Command cmd, bool guard_stance) { }

        public virtual void ClearCombo() { }

        public virtual bool IsSuperCombo() { return false; }

        public virtual void SetSuperComboGauge(float normalized_gauge, bool is_add) { }

        public virtual void OnChargeSkill(int count) { }

        public virtual void OnFireSkill() { }

        public virtual int GetWeaponGrade() { return -1; }

        public virtual bool IsNetPlayer() { return false; }
        #endregion

        /// <summary>
        /// Reuses the same Ability object across resets by clearing it, and fetches one from
        /// AbilityCalculator only the first time.
        /// </summary>
        protected void InitAbilityVariable()
        {
            if (ability == null)
            {
                ability = AbilityCalculator.GetAbilityVariable();
            }
            else
            {
                ability.Clear();
            }
        }

        protected virtual void SetCollide(bool enable)
        {
            if (characterController != null)
            {
                characterController.detectCollisions = enable;
            }
        }

        /// <summary>
        /// Removes any existing LockPosition first, so repeated locks from back, part, groggy and
        /// fatal paths leave a single component once the frame's destroys complete.
        /// </summary>
        protected void LockPosition()
        {
            UnlockPosition();

            gameObject.AddComponent<LockPosition>();
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, and calling this without a lock does
        /// nothing.
        /// </summary>
        protected void UnlockPosition()
        {
            var lock_pos = GetComponent<LockPosition>();
            if (lock_pos != null)
            {
                Destroy(lock_pos);
            }
        }
    }
}
