/*
 * Drives a character's Mecanim animator and the effects tied to it: weapon objects and their
 * trails, particle prefabs, named dummy attach points, camera zoom and movement requests forwarded
 * to the owning MoveController. Init must supply the owner before Reset, because Reset's setup
 * steps read the owner's element type, weapon grade and collider. Reset runs the whole setup in
 * order: particle prefabs, weapons and trails, dummies, one-time state bindings, then Idle. The
 * state-query methods compare layer 0's fullPathHash against hashes cached here, and ClearAll
 * returns commands, trails, tracked particles, movement and zoom to a neutral baseline. OnDestroy
 * releases the trail material and empties the caches.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Ire
{
    /// <summary>
    /// Abstract base; the base versions of Hit, SetCommand, ApplyCommand, Turn, SetTransitionEvents
    /// and the other empty virtual hooks do nothing, and IsAttacking throws until a subclass
    /// overrides it.
    /// </summary>
    public abstract class CharacterAnimation : MecanimBehaviour
    {
        /// <summary>
        /// Inspector prefabs, registered by SetParticlePrefabs under each object's name; OnDestroy
        /// nulls the entries.
        /// </summary>
        public Transform[] particlePrefabs;
        /// <summary>
        /// Names resolved at runtime to "Particle/&lt;itemType&gt;/&lt;owner
        /// element&gt;/&lt;name&gt;"; a name already present in particlePrefabList is not loaded
        /// again.
        /// </summary>
        public string[] elementParticlePrefabs;

        /// <summary>
        /// Middle segment of the element particle path, so with None a name X becomes
        /// "Particle/None/&lt;element&gt;/X".
        /// </summary>
        public BMNet.ItemType itemType = BMNet.ItemType.None;

        /// <summary>
        /// Particle name to prefab; the first registration of a name wins and later ones with the
        /// same name are skipped.
        /// </summary>
        protected Dictionary<string, Transform> particlePrefabList = new Dictionary<string, Transform>();
        /// <summary>
        /// Particles spawned by StartParticle, at most one per name, kept until EndParticle or
        /// ClearAllParticleInCharge hands them to Pools.Despawn.
        /// </summary>
        protected Dictionary<string, Transform> particleInCharge = new Dictionary<string, Transform>();
        /// <summary>
        /// Dummy children by object name, rebuilt on each SetDummyObjects; CreateParticle uses them
        /// as spawn points and parents.
        /// </summary>
        protected Dictionary<string, Transform> dummyObjects = new Dictionary<string, Transform>();

        /// <summary>
        /// Loaded once in SetWeapons; while non-null, OnDestroy unloads it by rebuilding the same
        /// resource path.
        /// </summary>
        private Material trailMaterial;

        /// <summary>
        /// Set only by Init; many methods dereference it without a null check.
        /// </summary>
        protected MoveController owner;
        protected Transform cachedTrasform;

        protected Transform weapon_R;
        protected Transform weapon_L;

        protected MeleeWeaponTrail weaponTrail_R;
        protected MeleeWeaponTrail weaponTrail_L;

        /// <summary>
        /// Full-path hashes compared with fullPathHash on layer 0, so each string must match the
        /// controller's state path exactly, including the "Hit." sub-machine prefix on the hit
        /// states.
        /// </summary>
        protected int summon_State = Animator.StringToHash("Base Layer.Summon");
        protected int idle_State = Animator.StringToHash("Base Layer.Idle");
        protected int run_State = Animator.StringToHash("Base Layer.Run");

        protected int hit1_State = Animator.StringToHash("Base Layer.Hit.Hit1");
        protected int hit2_State = Animator.StringToHash("Base Layer.Hit.Hit2");
        protected int hit3_State = Animator.StringToHash("Base Layer.Hit.Hit3");
        protected int explode_State = Animator.StringToHash("Base Layer.Hit.Explode");
        protected int die_State = Animator.StringToHash("Base Layer.Die");

        protected int stun_State = Animator.StringToHash("Base Layer.Stun");
        protected int wait_State = Animator.StringToHash("Base Layer.Wait");

        protected int backAttack_State = Animator.StringToHash("Base Layer.Back_Attack");
        protected int backHold_State = Animator.StringToHash("Base Layer.Back_Hold");
        protected int backRelease_State = Animator.StringToHash("Base Layer.Back_Release");
        protected int backHit_State = Animator.StringToHash("Base Layer.Back_Hit");

        protected int parryAttack_State = Animator.StringToHash("Base Layer.Parry_Attack");

        protected int missionSuccess_State = Animator.StringToHash("Base Layer.Mission_Success");
        protected int missionFail_State = Animator.StringToHash("Base Layer.Mission_Fail");

        protected int encounter_State = Animator.StringToHash("Base Layer.Encounter");

        protected int usePortion_State = Animator.StringToHash("Base Layer.UsePortion");

        protected int gesture_State = Animator.StringToHash("Base Layer.Gesture");

        /// <summary>
        /// Read through the lambda SetMecanim registers under "Command", as its int value;
        /// ClearCommand resets it to None.
        /// </summary>
        protected Command curCommand = Command.None;
        /// <summary>
        /// Read through the lambda registered under "Stun"; set by Stun, cleared by ReleaseStun and
        /// Reset.
        /// </summary>
        protected bool stun = false;
        /// <summary>
        /// Lets SetMecanim register its bindings only on the first call, although Reset calls it
        /// every time.
        /// </summary>
        protected bool initMecanim = true;

        /// <summary>
        /// Read through the lambda registered under "Speed".
        /// </summary>
        protected float curSpeed = 0.0f;
        [HideInInspector]
        public Vector2 runAniTo = Vector2.zero;
        protected Vector2 curRunAni = Vector2.zero;

        public System.Action<string> OnIdle;

        protected AIController aiController;

        protected CharacterAnimation() { }

        /// <summary>
        /// Root motion is off, so clips do not move the transform and displacement comes from
        /// owner.Move via MoveTo and Stop; AlwaysAnimate keeps the animator updating while the
        /// character is off screen.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            cachedTrasform = transform;

            if (animator != null)
            {
                animator.applyRootMotion = false;
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                animator.updateMode = AnimatorUpdateMode.Normal;
            }
        }

        private void OnDestroy()
        {
            if (trailMaterial != null)
            {
                // Rebuilds the path SetWeapons loaded from, so the unload only matches if owner's
                // element type and GameCore.UseDistortion have not changed since then.
                string path = Util.AppendString("Material/TrailElement/", owner.ElementType);
                if (GameCore.UseDistortion)
                {
                    path = Util.AppendString("Material/TrailElement_Distortion/", owner.ElementType);
                }
                ResourcesMgr.UnLoadResource(path);

                trailMaterial = null;
            }

            for (int i = 0; i < particlePrefabs.Length; i++)
            {
                particlePrefabs[i] = null;
            }

            // Keys are copied first because assigning to an entry while enumerating the
            // dictionary's own Keys collection would invalidate the enumerator.
            List<string> particle_list = new List<string>(particlePrefabList.Keys);
            foreach (string name in particle_list)
            {
                particlePrefabList[name] = null;
            }
            particlePrefabList.Clear();

            // Tracked particles are despawned before the cache is dropped.
            ClearAllParticleInCharge();

            dummyObjects.Clear();
        }

        public void Init(MoveController move_controller)
        {
            owner = move_controller;
        }

        /// <summary>
        /// Registers both particle sources with the pool under a name; since Reset calls this each
        /// time, the ContainsKey checks make repeat calls skip known names. An element resource
        /// that loads as null is not recorded, so it is tried again on the next call.
        /// </summary>
        public virtual void SetParticlePrefabs()
        {
            foreach (Transform particle_prefab in particlePrefabs)
            {
                if (particle_prefab != null && !particlePrefabList.ContainsKey(particle_prefab.name))
                {
                    Pools.AddToParticlePool(owner, particle_prefab.gameObject);

                    particlePrefabList.Add(particle_prefab.name, particle_prefab);
                }
            }

            foreach (string name in elementParticlePrefabs)
            {
                if (!particlePrefabList.ContainsKey(name))
                {
                    // For example, itemType None, element type E and name X give
                    // "Particle/None/E/X".
                    string particle_path = "Particle/" + itemType.ToString() + "/" + owner.ElementType + "/" + name;
                    GameObject particle_prefab = ResourcesMgr.LoadResource(particle_path) as GameObject;

                    if (particle_prefab != null)
                    {
                        AddParticlePrefab(name, particle_prefab);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores a null prefab or a name already registered; otherwise the prefab is added to the
        /// owner's particle pool before it is recorded.
        /// </summary>
        protected void AddParticlePrefab(string name, GameObject prefab)
        {
            if (prefab == null)
            {
                return;
            }
            if (particlePrefabList.ContainsKey(name))
            {
                return;
            }

            Pools.AddToParticlePool(owner, prefab);

            particlePrefabList.Add(name, prefab.transform);
        }

        /// <summary>
        /// Setup order matters: prefabs and weapons need owner, dummies must exist before particles
        /// attach to them, bindings precede Idle, and Resume undoes any Pause. Idle itself does
        /// nothing if the owner is dead.
        /// </summary>
        public virtual void Reset()
        {
            stun = false;
            ClearCommand();

            SetParticlePrefabs();

            SetWeapons();
            SetDummyObjects();

            SetMecanim();

            Resume();
            Idle();

            // Forcing the flag to true lets ShowWeapon pass its guard, so both weapons are
            // reactivated whatever state a previous life left them in.
            hideWeapon = true;
            ShowWeapon("Both");

            curSpeed = 0.0f;
            runAniTo = Vector2.zero;
            curRunAni = Vector2.zero;
        }

        /// <summary>
        /// Speed 0 freezes the animator; IsPause reads the same value and Resume restores 1.
        /// </summary>
        public void Pause()
        {
            if (animator != null)
            {
                animator.speed = 0.0f;
            }
        }

        public void Resume()
        {
            if (animator != null)
            {
                animator.speed = 1.0f;
            }
        }

        /// <summary>
        /// Any speed at or below 0 counts as paused; unlike Pause and Resume this reads animator
        /// without a null check.
        /// </summary>
        public bool IsPause()
        {
            if (animator.speed > 0.0f)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The material is loaded once per component, from "Material/TrailElement/&lt;element&gt;",
        /// or from the "_Distortion" folder when GameCore.UseDistortion is set. Each weapon is then
        /// looked up again by name, its trail gets that material and is reset, and grade effects
        /// are applied.
        /// </summary>
        protected void SetWeapons()
        {
            if (trailMaterial == null)
			{
                string path = Util.AppendString("Material/TrailElement/", owner.ElementType);
                if (GameCore.UseDistortion)
                {
                    path = Util.AppendString("Material/TrailElement_Distortion/", owner.ElementType);
                }

				trailMaterial = ResourcesMgr.LoadResource(path) as Material;
			}

            // Searched by object name anywhere under this transform; if none is found, weapon_R
            // keeps no trail and no grade effect is applied.
            weapon_R = Util.FindRecursively(cachedTrasform, "Weapon_R");
            if (weapon_R != null)
            {
                weaponTrail_R = weapon_R.GetComponentInChildren<MeleeWeaponTrail>();
                if (weaponTrail_R != null)
                {
                    weaponTrail_R.SetMaterial(trailMaterial);
                    weaponTrail_R.Reset();
                }

                SetWeaponGradeEffect(weapon_R);
            }

            weapon_L = Util.FindRecursively(cachedTrasform, "Weapon_L");
            if (weapon_L != null)
            {
                weaponTrail_L = weapon_L.GetComponentInChildren<MeleeWeaponTrail>();
                if (weaponTrail_L != null)
                {
                    weaponTrail_L.SetMaterial(trailMaterial);
                    weaponTrail_L.Reset();
                }

                SetWeaponGradeEffect(weapon_L);
            }

            // All trails start switched off; StartWeaponTrail turns them on later.
            EndWeaponTrail();
        }

        /// <summary>
        /// Both grade effects are switched off first, then at most one is switched on: "S" enables
        /// Grade_S_01 and "S+" enables Grade_S+_01. A grade of 0 or less, or any other grade
        /// string, leaves both off.
        /// </summary>
        private void SetWeaponGradeEffect(Transform weapon)
        {
            Transform grade_S_01 = Util.FindRecursively(weapon, "Grade_S_01");
            if (grade_S_01 != null)
            {
                grade_S_01.gameObject.SetActive(false);
            }
            Transform grade_S_plus_01 = Util.FindRecursively(weapon, "Grade_S+_01");
            if (grade_S_plus_01 != null)
            {
                grade_S_plus_01.gameObject.SetActive(false);
            }

            int grade = owner.GetWeaponGrade();
            if (grade > 0)
            {
                string gradeString = Util.GetItemGradeString(grade, 0);
                switch (gradeString)
                {
                    case "S":
                        if (grade_S_01 != null)
                        {
                            grade_S_01.gameObject.SetActive(true);
                        }
                        break;

                    case "S+":
                        if (grade_S_plus_01 != null)
                        {
                            grade_S_plus_01.gameObject.SetActive(true);
                        }
                        break;
                }
            }

            // Points the OtherWorld effect's mesh updater at the nearest MeshRenderer on that
            // object or its parents, then refreshes it.
            Transform OtherWorld = Util.FindRecursively(weapon, "OtherWorld");
            if (OtherWorld != null)
            {
                PSMeshRendererUpdater psmesh = OtherWorld.GetComponent<PSMeshRendererUpdater>();
                if (psmesh != null)
                {
                    MeshRenderer meshrenderer = OtherWorld.GetComponentInParent<MeshRenderer>();
                    if (meshrenderer != null)
                    {
                        psmesh.MeshObject = meshrenderer.gameObject;
                        psmesh.UpdateMeshEffect();
                    }
                }
            }
        }

        /// <summary>
        /// Includes inactive children; when two Dummy objects share a name, only the first found is
        /// initialised and recorded.
        /// </summary>
        protected void SetDummyObjects()
        {
            dummyObjects.Clear();

            Dummy[] dummies = GetComponentsInChildren<Dummy>(true);
            foreach (Dummy d in dummies)
            {
                if (!dummyObjects.ContainsKey(d.name))
                {
                    d.Init(owner);
                    dummyObjects.Add(d.name, d.transform);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public Transform GetDummyObject(string name)
        {
            Transform dummy = null;
            if (dummyObjects.TryGetValue(name, out dummy))
            {
                return dummy;
            }

            return null;
        }

        /// <summary>
        /// Despawns tracked particles, then calls ClearChild on every Dummy in the hierarchy,
        /// including duplicates not held in dummyObjects.
        /// </summary>
        public void ClearDummyChild()
        {
            ClearAllParticleInCharge();

            Dummy[] dummies = GetComponentsInChildren<Dummy>(true);
            foreach (Dummy d in dummies)
            {
                d.ClearChild();
            }
        }

        /// <summary>
        /// Without the inherited states table nothing is bound. The lambdas register getters under
        /// the names Command, Stun, Speed, RunAniX and RunAniY; the TransitionIn calls attach
        /// callbacks to entering the listed states.
        /// </summary>
        protected virtual void SetMecanim()
        {
            if (states == null)
            {
                return;
            }

            if (initMecanim)
            {
                states[() => { return (int)curCommand; }] = "Command";
                states[() => { return stun; }] = "Stun";

                // Entering Run clears the pending command and zooms the camera back out.
                states["Base Layer.Run"].TransitionIn(OnNeutralIn);

                // Entering stun, death, back-attack, parry or mission states runs ClearAll, so
                // trails, tracked particles, commands and movement from the previous action never
                // leak into them.
                states["Base Layer.Stun"].TransitionIn(ClearAll);
                states["Base Layer.Die"].TransitionIn(ClearAll);

                states["Base Layer.Back_Attack", "Base Layer.Back_Hold", "Base Layer.Back_Hit", "Base Layer.Back_Release"].TransitionIn(ClearAll);

                states["Base Layer.Parry_Attack"].TransitionIn(ClearAll);

                states["Base Layer.Mission_Success", "Base Layer.Mission_Fail"].TransitionIn(ClearAll);

                // Hit states also register ClearAll through Finally, in addition to running it on
                // entry.
                states["Base Layer.Hit.Hit1", "Base Layer.Hit.Hit2", "Base Layer.Hit.Hit3", "Base Layer.Hit.Explode"].TransitionIn(ClearAll).Finally(ClearAll);
                states["Base Layer.WakeUp", "Base Layer.Wait", "Base Layer.Stun", "Base Layer.Encounter"].TransitionIn(ClearAll);

                // Cleared here, yet the bindings below still run in this same first call.
                initMecanim = false;

                states[() => { return curSpeed; }] = "Speed";
                // Each read moves curRunAni.x a fraction deltaTime*2 toward runAniTo.x and stores
                // the result. At 60 fps the fraction is about 0.033, so going from 0 toward 1
                // gives about 0.033 after one read, and the value approaches the target gradually;
                // Mathf.Lerp clamps the fraction at 1 once deltaTime reaches 0.5. The rate depends
                // on how often the getter is read.
                states[() => { return curRunAni.x = Mathf.Lerp(curRunAni.x, runAniTo.x, Time.deltaTime * 2.0f); }] = "RunAniX";
                states[() => { return curRunAni.y = Mathf.Lerp(curRunAni.y, runAniTo.y, Time.deltaTime * 2.0f); }] = "RunAniY";

                // Runs once with the other bindings, so subclass transition events are registered
                // only once.
                SetTransitionEvents();
            }
        }

        public virtual void OnNeutralIn()
        {
            ClearCommand();
            owner.ZoomOutCamera(7.0f);
        }

        /// <summary>
        /// Resets everything an action may have left running: a paused animator resumes, trails
        /// stop, the collider hook runs, tracked particles are despawned, movement stops, the
        /// camera zooms out and the owner's queued actions are cleared.
        /// </summary>
        protected virtual void OnAnimatorTransitionIn()
        {
            Resume();

            EndWeaponTrail();

            EnableCollider();

            ClearAllParticleInCharge();

            Stop();

            owner.ZoomOutCamera(7.0f);

            owner.ClearAniActions();
        }

        /// <summary>
        /// Clears the command first, then runs the transition reset; Idle, Die, Stun, ReleaseStun,
        /// EndPart_Attack and the transition callbacks all go through here.
        /// </summary>
        public void ClearAll()
        {
            ClearCommand();

            OnAnimatorTransitionIn();
        }

        protected virtual void StartCommand()
        {

        }

        protected virtual void EndCommand()
        {

        }

        protected void ClearCommand()
        {
            curCommand = Command.None;
        }

        public virtual void ChangeStance()
        {

        }

        public virtual bool IsGuarding()
        {
            return false;
        }

        protected virtual void ApplyCommand(Vector3 direction, Command cmd)
        {

        }

        public virtual void SetCommand(Vector3 vel, Command cmd)
        {
        }

        /// <summary>
        /// Pairs a direction with a Command.
        /// </summary>
        protected class ReservedCmd
        {
            public Vector3 direction = Vector3.zero;
            public Command command = Command.None;
        }

        // state query
        public bool IsNeutral()
        {
            // True only for idle, run, gesture and mission success on layer 0; Mission_Fail does
            // not count, and a missing animator gives false.
            if (animator != null)
            {
                AnimatorStateInfo animation = animator.GetCurrentAnimatorStateInfo(0);
                if (animation.fullPathHash == idle_State ||
                    animation.fullPathHash == run_State ||
                    animation.fullPathHash == gesture_State ||
                    animation.fullPathHash == missionSuccess_State)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives 1 for neutral, Hit1-3, explode, stun, potion use and the back hold, hit and
        /// release states, and 0 for anything else, such as Back_Attack, parry, death or wait. The
        /// animator is read before IsNeutral, so a null animator throws here.
        /// </summary>
        public virtual float GetRelax()
        {
            AnimatorStateInfo animation = animator.GetCurrentAnimatorStateInfo(0);

            if (IsNeutral())
            {
                return 1.0f;
            }

            if (animation.fullPathHash == hit1_State ||
                    animation.fullPathHash == hit2_State ||
                    animation.fullPathHash == hit3_State)
            {
                return 1.0f;
            }

            if (animation.fullPathHash == explode_State ||
                animation.fullPathHash == stun_State ||
                animation.fullPathHash == usePortion_State)
            {
                return 1.0f;
            }

            if (
               animation.fullPathHash == backHold_State ||
               animation.fullPathHash == backHit_State ||
               animation.fullPathHash == backRelease_State
               )
            {
                return 1.0f;
            }

            return 0.0f;
        }

        /// <summary>
        /// In effect this is true when the current state is explode, Hit3 or the queried state
        /// itself, and false otherwise. The Hit1 and Hit2 branches never return true. Example:
        /// current Hit3 with query Hit1 gives true, while current Hit2 with query Hit1 falls
        /// through to false.
        /// </summary>
        protected bool IsHitting(int hit_state)
        {
            AnimatorStateInfo animation = animator.GetCurrentAnimatorStateInfo(0);

            if (animation.fullPathHash == explode_State)
            {
                return true;
            }
            else if (animation.fullPathHash == hit_state)
            {
                return true;
            }
            else if (animation.fullPathHash == hit1_State)
            {
                if (hit_state == hit2_State || hit_state == hit3_State)
                {
                    return false;
                }
            }
            else if (animation.fullPathHash == hit2_State)
            {
                if (hit_state == hit3_State)
                {
                    return false;
                }
            }
            else if (animation.fullPathHash == hit3_State)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Encounter, back release and summon count as untouchable.
        /// </summary>
        public virtual bool IsUntouchable()
        {
            AnimatorStateInfo animation = animator.GetCurrentAnimatorStateInfo(0);

            if (animation.fullPathHash == encounter_State ||
                animation.fullPathHash == backRelease_State ||
                animation.fullPathHash == summon_State)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the explode state counts as knockdown.
        /// </summary>
        public virtual bool IsKnockdown()
        {
            AnimatorStateInfo animation = animator.GetCurrentAnimatorStateInfo(0);

            if (animation.fullPathHash == explode_State)
            {
                return true;
            }

            return false;
        }

        public bool IsHitState()
		{
            AnimatorStateInfo animation = animator.GetCurrentAnimatorStateInfo(0);

            if (animation.fullPathHash == hit1_State ||
                animation.fullPathHash == hit2_State ||
                animation.fullPathHash == hit3_State ||
                animation.fullPathHash == explode_State)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hit1 is not stiffening, while Hit2, Hit3, explode, stun and potion use are.
        /// </summary>
        public virtual bool IsStiffen()
        {
            AnimatorStateInfo animation = animator.GetCurrentAnimatorStateInfo(0);

            if (animation.fullPathHash == usePortion_State ||
               animation.fullPathHash == stun_State)
            {
                return true;
            }

            if (animation.fullPathHash == hit2_State ||
               animation.fullPathHash == hit3_State ||
               animation.fullPathHash == explode_State)
            {
                return true;
            }

           return false;
        }

        /// <summary>
        /// The base version always throws, so every subclass that can be queried must override it.
        /// </summary>
        public virtual bool IsAttacking()
		{
            throw new Exception("no define");
        }

        public virtual bool IsEvading()
        {
            return false;
        }

        // transitions
        public virtual void Hit(Affect_Damage affect, int hit_step, bool back_attack)
        {
        }

        /// <summary>
        /// ClearAll runs even when already dead; the die state is only started if it is not already
        /// current, so repeat calls do not restart the clip.
        /// </summary>
        public virtual void Die()
        {
            ClearAll();

            if ((animator.GetCurrentAnimatorStateInfo(0).fullPathHash == die_State))
            {
                return;
            }

            animator.Play(die_State, 0);
        }

        public virtual void Groggy()
        {
        }

        /// <summary>
        /// Sets the flag read under "Stun" and also plays the stun state directly, rather than
        /// waiting for the flag to take effect.
        /// </summary>
        public void Stun()
        {
            ClearAll();

            stun = true;

            animator.Play(stun_State, 0);
        }

        /// <summary>
        /// Plays no state; only the flag and the ClearAll reset change here.
        /// </summary>
        public void ReleaseStun()
        {
            ClearAll();

            stun = false;
        }

        public virtual void WakeUp()
        {
        }

        /// <summary>
        /// Does nothing for a dead owner, so Reset cannot pull a dead character out of death;
        /// owner.HP is dereferenced without a check.
        /// </summary>
        public virtual void Idle()
        {
            if (!owner.HP.IsAlive)
            {
                return;
            }

            ClearAll();

            if (animator != null)
            {
                animator.Play(idle_State, 0);
            }
        }

        // events
        protected virtual void ResumeStamina(int resume)
        {

        }

        protected virtual void RecoverHP()
        {
            if (owner != null && owner.HP != null)
            {
                owner.RecoverHP();
            }
        }

        private void ShakeCamera(float distance)
        {
            Util.ShakeCamera(distance);
        }

        /// <summary>
        /// Expects exactly "duration,distance,target", for example "0.5,3,true" gives duration 0.5,
        /// distance 3 and target true. Any other part count is ignored, numbers are parsed with the
        /// invariant culture so '.' is the decimal separator, and malformed text throws.
        /// </summary>
        private void ZoomIn(string param)
        {
            string[] values = param.Split(',');

            if (values.Length == 3)
            {
                float duration = Convert.ToSingle(values[0], System.Globalization.CultureInfo.InvariantCulture);
                float distance = Convert.ToSingle(values[1], System.Globalization.CultureInfo.InvariantCulture);
                bool target = Convert.ToBoolean(values[2]);

                owner.ZoomInCamera(duration, distance, target);
            }
        }

        /// <summary>
        /// Expects exactly one value, the duration, parsed like ZoomIn's.
        /// </summary>
        private void ZoomOut(string param)
        {
            string[] values = param.Split(',');

            if (values.Length == 1)
            {
                float duration = Convert.ToSingle(values[0], System.Globalization.CultureInfo.InvariantCulture);

                owner.ZoomOutCamera(duration);
            }
        }

        /// <summary>
        /// Plays the sound at the character's current position, not attached to it.
        /// </summary>
        private void PlaySound(string sound)
        {
            AudioController.Play(sound, cachedTrasform.position, null);
        }

        /// <summary>
        /// Only the first comma-separated part is used; "Right", "Left" or "Both" must match case
        /// exactly, and any other value changes nothing.
        /// </summary>
        private void StartWeaponTrail(string param)
        {
            string[] meta = param.Split(',');
            switch (meta[0])
            {
                case "Right":
                    {
                        if (weaponTrail_R != null)
                        {
                            weaponTrail_R.Emit = true;
                        }
                    }
                    break;

                case "Left":
                    {
                        if (weaponTrail_L != null)
                        {
                            weaponTrail_L.Emit = true;
                        }
                    }
                    break;

                case "Both":
                    {
                        if (weaponTrail_R != null)
                        {
                            weaponTrail_R.Emit = true;
                        }
                        if (weaponTrail_L != null)
                        {
                            weaponTrail_L.Emit = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirror of StartWeaponTrail with the same selectors.
        /// </summary>
        private void StopWeaponTrail(string param)
        {
            string[] meta = param.Split(',');
            switch (meta[0])
            {
                case "Right":
                    {
                        if (weaponTrail_R != null)
                        {
                            weaponTrail_R.Emit = false;
                        }
                    }
                    break;

                case "Left":
                    {
                        if (weaponTrail_L != null)
                        {
                            weaponTrail_L.Emit = false;
                        }
                    }
                    break;

                case "Both":
                    {
                        if (weaponTrail_R != null)
                        {
                            weaponTrail_R.Emit = false;
                        }
                        if (weaponTrail_L != null)
                        {
                            weaponTrail_L.Emit = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Stops both trails whatever their state; SetWeapons and every transition reset call it.
        /// </summary>
        private void EndWeaponTrail()
        {
            if (weaponTrail_R != null)
            {
                weaponTrail_R.Emit = false;
            }
            if (weaponTrail_L != null)
            {
                weaponTrail_L.Emit = false;
            }
        }

        private void PlayWeaponAnimation(string param)
        {
            if (!owner.HP.IsAlive)
            {
                return;
            }

            string[] metaData = param.Split(',');
            if (metaData.Length > 1)
            {
            }
        }

        /// <summary>
        /// A single flag shared by both weapons: ShowWeapon acts only while it is true and
        /// HideWeapon only while it is false. So after HideWeapon("Right") a following
        /// HideWeapon("Left") is ignored until a ShowWeapon call. Split always yields at least one
        /// part, so even an unrecognised selector flips the flag.
        /// </summary>
        private bool hideWeapon;
        protected void ShowWeapon(string param)
        {
            if (!hideWeapon)
            {
                return;
            }

            string[] values = param.Split(',');
            if (values.Length > 0)
            {
                switch (values[0])
                {
                    case "Right":
                        {
                            if (weapon_R != null)
                            {
                                weapon_R.gameObject.SetActive(true);
                            }
                        }
                        break;

                    case "Left":
                        {
                            if (weapon_L != null)
                            {
                                weapon_L.gameObject.SetActive(true);
                            }
                        }
                        break;

                    case "Both":
                        {
                            if (weapon_R != null)
                            {
                                weapon_R.gameObject.SetActive(true);
                            }
                            if (weapon_L != null)
                            {
                                weapon_L.gameObject.SetActive(true);
                            }
                        }
                        break;
                }
                hideWeapon = false;
            }
        }

        /// <summary>
        /// Mirror of ShowWeapon; PlayGesture calls it with "Both".
        /// </summary>
        protected void HideWeapon(string param)
        {
            if (hideWeapon)
            {
                return;
            }

            string[] values = param.Split(',');
            if (values.Length > 0)
            {
                switch (values[0])
                {
                    case "Right":
                        {
                            if (weapon_R != null)
                            {
                                weapon_R.gameObject.SetActive(false);
                            }
                        }
                        break;

                    case "Left":
                        {
                            if (weapon_L != null)
                            {
                                weapon_L.gameObject.SetActive(false);
                            }
                        }
                        break;

                    case "Both":
                        {
                            if (weapon_R != null)
                            {
                                weapon_R.gameObject.SetActive(false);
                            }
                            if (weapon_L != null)
                            {
                                weapon_L.gameObject.SetActive(false);
                            }
                        }
                        break;
                }
                hideWeapon = true;
            }
        }

        /// <summary>
        /// Spawns only while the owner is active and in super combo, then defers to PlayParticle.
        /// </summary>
        private void PlaySuperComboParticle(string param)
        {
            if (!owner.gameObject.activeSelf)
            {
                return;
            }

            if (!owner.IsSuperCombo())
            {
                return;
            }

            PlayParticle(param);
        }

        /// <summary>
        /// Accepts "name,dummy" or "name,dummy,attach", for example
        /// "Parry_Success_01,ParticleDummy_Parry_01". A single part does nothing, and four or more
        /// parts leave the dummy empty, so the particle spawns at the owner's collider centre. A
        /// destructor with a 3 second timeout is added only when the spawned object has none; an
        /// existing one is left as it is.
        /// </summary>
        private void PlayParticle(string param)
        {
            if (!owner.gameObject.activeSelf)
            {
                return;
            }

            string[] values = param.Split(',');
            if (values.Length > 1)
            {
                string particleName = values[0];
                if (particlePrefabList.ContainsKey(particleName))
                {
                    Transform prefab = particlePrefabList[particleName];
                    if (prefab != null)
                    {
                        string dummyName = string.Empty;
                        bool attach = false;

                        if (values.Length == 2)
                        {
                            dummyName = values[1];
                        }
                        else if (values.Length == 3)
                        {
                            dummyName = values[1];
                            attach = Convert.ToBoolean(values[2]);
                        }

                        Transform particle = CreateParticle(prefab, dummyName, attach);
                        if (particle != null)
                        {
                            ObjectDestructor dest = particle.GetComponent<ObjectDestructor>();
                            if (dest == null)
                            {
                                dest = particle.gameObject.AddComponent<ObjectDestructor>();
                                dest.SetTimeout(3.0f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same parsing as PlayParticle, but keeps one tracked instance per name: if that
        /// name is already running, nothing is spawned. An enabled ObjectDestructor is removed so
        /// the particle lives until EndParticle or a transition reset. Unlike PlayParticle, this
        /// does not check that the owner is active.
        /// </summary>
        private void StartParticle(string param)
        {
            string[] values = param.Split(',');
            if (values.Length > 1)
            {
                string particleName = values[0];
                if (particlePrefabList.ContainsKey(particleName))
                {
                    Transform prefab = particlePrefabList[particleName];
                    if (prefab != null)
                    {
                        string dummyName = string.Empty;
                        bool attach = false;

                        if (values.Length == 2)
                        {
                            dummyName = values[1];
                        }
                        else if (values.Length == 3)
                        {
                            dummyName = values[1];
                            attach = Convert.ToBoolean(values[2]);
                        }

                        Transform particle = null;
                        if (!particleInCharge.TryGetValue(particleName, out particle))
                        {
                            particle = CreateParticle(prefab, dummyName, attach);
                            if (particle != null)
                            {
                                particleInCharge.Add(particleName, particle);

                                ObjectDestructor dest = particle.GetComponent<ObjectDestructor>();
                                if (dest != null && dest.enabled)
                                {
                                    Destroy(dest);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the bare particle name with no comma parsing; if the stored Transform is null, the
        /// entry stays in the dictionary.
        /// </summary>
        private void EndParticle(string particle_name)
        {
            Transform value = null;
            if (!particleInCharge.TryGetValue(particle_name, out value))
            {
                return;
            }

            if (value != null)
            {
                particleInCharge.Remove(particle_name);
                Pools.Despawn(value.gameObject);
            }
        }

        /// <summary>
        /// An empty dummy name spawns at the owner collider's bounds centre with the owner's
        /// rotation. A known dummy gives its position and rotation and is the parent when attach is
        /// set. An unknown name falls back to the collider centre, and a known but null dummy
        /// returns null. The owner must have a Collider.
        /// </summary>
        public Transform CreateParticle(Transform prefab, string dummy_name = "", bool attach = false)
        {
            if (String.IsNullOrEmpty(dummy_name))
            {
                return CreateParticle(prefab, owner.GetComponent<Collider>().bounds.center, owner.CachedTransform.rotation, attach ? cachedTrasform : null);
            }
            else
            {
                Transform dummy = null;
                if (dummyObjects.TryGetValue(dummy_name, out dummy))
                {
                    if (dummy != null)
                    {
                        return CreateParticle(prefab, dummy.position, dummy.rotation, attach ? dummy : null);
                    }
                }
                else
                {
                    return CreateParticle(prefab, owner.GetComponent<Collider>().bounds.center, owner.CachedTransform.rotation, attach ? cachedTrasform : null);
                }
            }

            return null;
        }

        /// <summary>
        /// The pool places the object before it is reparented; assigning Transform.parent keeps the
        /// world pose, and a null parent leaves the particle at the scene root.
        /// </summary>
        private Transform CreateParticle(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            GameObject go = Pools.SpawnParticle(owner, prefab.gameObject, pos, rot);
            if (go != null)
            {
                go.SetActive(true);

                Transform particle = go.transform;
                particle.parent = parent;

                return particle;
            }

            return null;
        }

        /// <summary>
        /// Despawns each tracked particle, then empties the map so later StartParticle calls spawn
        /// fresh instances.
        /// </summary>
        protected void ClearAllParticleInCharge()
        {
            var iter = particleInCharge.GetEnumerator();
            while (iter.MoveNext())
            {
                Transform particle = iter.Current.Value;
                Pools.Despawn(particle.gameObject);
            }
            particleInCharge.Clear();
        }

        /// <summary>
        /// Expects exactly "x,y,z" in the owner's local space; TransformDirection rotates it into
        /// world space, ignoring scale. For example "0,0,2" while the owner faces +X gives (2,0,0).
        /// </summary>
        private void Move(string param)
        {
            string[] values = param.Split(',');
            if (values.Length == 3)
            {
                Vector3 move = Vector3.zero;

                move.x = Convert.ToSingle(values[0], System.Globalization.CultureInfo.InvariantCulture);
                move.y = Convert.ToSingle(values[1], System.Globalization.CultureInfo.InvariantCulture);
                move.z = Convert.ToSingle(values[2], System.Globalization.CultureInfo.InvariantCulture);

                MoveTo(owner.CachedTransform.TransformDirection(move));
            }
        }

        protected virtual void MoveTo(Vector3 move)
        {
            if (owner != null)
            {
                owner.Move(move);
            }
        }

        /// <summary>
        /// A zero move is how OnAnimatorTransitionIn cancels any displacement that is still
        /// pending.
        /// </summary>
        protected virtual void Stop()
        {
            if (owner != null)
            {
                owner.Move(Vector3.zero);
            }
        }

        /// <summary>
        /// Expects exactly one value, passed to the owner as the summon name.
        /// </summary>
        protected void Summon(string param)
        {
            string[] values = param.Split(',');
            if (values.Length == 1)
            {
                if (owner != null)
                {
                    owner.Summon(values[0]);
                }
            }
        }

        public virtual void Turn(float turn_speed)
        {
        }

        protected virtual void Teleport(string param)
        {

        }

        public virtual void Revive()
        {

        }

        public virtual void Falling()
        {

        }

        public virtual bool IsFalling()
        {
            return false;
        }

        public virtual void Encounter()
        {

        }

        public virtual void WaitMotion()
        {
            if (!owner.HP.IsAlive)
            {
                return;
            }

            animator.Play(wait_State, 0);
        }

        private void PlayAction(string action_name)
        {
            if (owner != null)
            {
                owner.PlayAction(action_name);
            }
        }

        private void StartBodyAction(string action_name)
        {
            if (owner != null)
            {
                owner.StartBodyAction(action_name);
            }
        }

        private void EndBodyAction(string action_name)
        {
            if (owner != null)
            {
                owner.EndBodyAction(action_name);
            }
        }

        // transitions
        public void Back_Hold()
        {
            if (!owner.HP.IsAlive)
            {
                return;
            }

            animator.Play(backHold_State, 0);

            curCommand = Command.None;
        }

        public void Back_Release()
		{
            if (!owner.HP.IsAlive)
            {
                return;
            }

            animator.Play(backRelease_State, 0);

            curCommand = Command.None;
        }

        public void Back_Attack()
		{
            if (!owner.HP.IsAlive)
            {
                return;
            }

            animator.Play(backAttack_State, 0);
        }

        private void EndBack_Attack()
        {
            if (owner != null)
            {
                owner.EndBack_Attack();
            }
        }

        protected virtual void StartCharge()
        {
        }

        protected virtual void AddCharge()
        {
        }

        /// <summary>
        /// Spawns the parry particle at its dummy, unattached and with a 3 second timeout, then
        /// cross-fades with 0.2 as the transition duration; the cross-fade is skipped if the hash
        /// is 0.
        /// </summary>
        public void Parry_Attack()
        {
            if (!owner.HP.IsAlive)
            {
                return;
            }

            PlayParticle("Parry_Success_01,ParticleDummy_Parry_01");

            if (parryAttack_State != 0)
            {
                animator.CrossFade(parryAttack_State, 0.2f);
            }
        }

        protected virtual void EnableCollider()
		{
        }

        protected virtual void DisableCollider()
		{
        }

        public virtual void Fatal_Attack(BreakablePart breakable_part)
        {
        }

        public virtual void Part_Attack()
        {
        }

        public virtual void Part_Hold(BreakablePart breakable_part)
        {
        }

        public virtual void Part_Hit(BreakablePart breakable_part)
        {
        }

        public virtual void Part_Release(BMNet.BodyParts part)
        {
        }

        /// <summary>
        /// The owner is told first, then ClearAll resets this component.
        /// </summary>
        private void EndPart_Attack()
        {
            if (owner != null)
            {
                owner.EndPart_Attack();
            }

            ClearAll();
        }

        public void Mission_Success()
        {
            if (!owner.HP.IsAlive)
            {
                return;
            }

            animator.Play(missionSuccess_State, 0);

            curCommand = Command.None;
        }

        public void Mission_Fail()
        {
            if (!owner.HP.IsAlive)
            {
                return;
            }

            animator.Play(missionFail_State, 0);

            curCommand = Command.None;
        }

        /// <summary>
        /// Hides both weapons, then restarts the gesture from the beginning even if it is already
        /// playing; the base version ignores the index and always returns true.
        /// </summary>
        public virtual bool PlayGesture(int gesture_index)
        {
            HideWeapon("Both");

            animator.Play(gesture_State, 0, 0.0f);

            return true;
        }

        public virtual void UsePortion()
        {
        }

        /// <summary>
        /// The name is relative to the base layer, so "Hit.Hit1" plays "Base Layer.Hit.Hit1"; only
        /// the command is cleared, not the full ClearAll reset.
        /// </summary>
        public void PlayAnimation(string state_name)
        {
            animator.Play("Base Layer." + state_name, 0);
            ClearCommand();
        }

        public string GetCurrentStateName()
        {
            // Read from the inherited state machine's current state rather than from the animator.
            return machine.state.stateName; 
        }

        public int GetCurrentStateNameHash()
        {
            // Returns 0 when there is no animator.
            if (animator != null)
			{
                return animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            }

            return 0;
        }

        /// <summary>
        /// Called once from SetMecanim's first-time bindings; the base adds no events.
        /// </summary>
        protected virtual void SetTransitionEvents()
        {

        }

        protected virtual void ApplyAICommand()
        {

        }
    }
}
