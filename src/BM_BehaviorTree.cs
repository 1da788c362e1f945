/*
 * Runs a character's Behavior Designer tree and pauses it for hit, stun, groggy, encounter, wait,
 * back-release and part-release reactions. Reaction entry points such as OnDamage and OnStun call
 * pauseBehavior and arm one of several EventTimers. Update advances every timer each frame. Each
 * timer callback reads the Animator's base-layer state: it re-arms itself while a reaction clip
 * still plays, and otherwise calls resumeBehavior. IsHold blocks both resumption and some
 * reactions until a release path clears it, and the callbacks check each other's timers so that
 * only one of them resumes the tree. The class also provides hostile searches, flattened heading
 * angles and a movability test for tasks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using Ire;
using BehaviorDesigner.Runtime.Tasks;

/// <summary>
/// Signature for OnBehaviorReset listeners; they receive the tree that Init just reset.
/// </summary>
public delegate void OnReset(BM_BehaviorTree bmb);
[System.Serializable]
public class BM_BehaviorTree : BehaviorDesigner.Runtime.BehaviorTree
{
	public float RestTime = -1f;
	/// <summary>
	/// Overwritten by Init with the transform position at reset time.
	/// </summary>
	public Vector3 SpawnPos = new Vector3();

	Ire.AIController _aiController;
	Animator _animator;

	#region Cache the state
	/// <summary>
	/// Full-path hashes of base-layer states; they are compared against layer 0's fullPathHash to
	/// tell which reaction clip is playing.
	/// </summary>
	public static readonly int hit1_State         = Animator.StringToHash("Base Layer.Hit.Hit1");
	public static readonly int hit2_State         = Animator.StringToHash("Base Layer.Hit.Hit2");
	public static readonly int hit3_State         = Animator.StringToHash("Base Layer.Hit.Hit3");
	public static readonly int explode_State      = Animator.StringToHash("Base Layer.Hit.Explode");
	public static readonly int idle_State         = Animator.StringToHash("Base Layer.Idle");
	public static readonly int run_State          = Animator.StringToHash("Base Layer.Run");
	public static readonly int encounter_State    = Animator.StringToHash("Base Layer.Encounter");
	public static readonly int salute_State       = Animator.StringToHash("Base Layer.Salute");
	public static readonly int wait_State         = Animator.StringToHash("Base Layer.Wait");
	public static readonly int phase_State        = Animator.StringToHash("Base Layer.Phase");
	public static readonly int summon_State       = Animator.StringToHash("Base Layer.Summon");
	public static readonly int BackRelease_State  = Animator.StringToHash("Base Layer.Back_Release");
	public static readonly int PartRelease_State_Head = Animator.StringToHash("Base Layer.Part_Release.Head");
	public static readonly int PartRelease_State_Chest = Animator.StringToHash("Base Layer.Part_Release.Chest");
	public static readonly int PartRelease_State_Tail = Animator.StringToHash("Base Layer.Part_Release.Tail");
	public static readonly int Groggy_State       = Animator.StringToHash("Base Layer.Groggy");
	public static readonly int Groggy2_State      = Animator.StringToHash("Base Layer.Groggy_2");
	public static readonly int stunHash_state     = Animator.StringToHash("Base Layer.Stun");
	public static readonly int guard_state        = Animator.StringToHash("Base Layer.GuardIdle");
	public static readonly int skill1_state       = Animator.StringToHash("Base Layer.Skill1");
	public static readonly int skill2_state       = Animator.StringToHash("Base Layer.Skill2");
	public static readonly int skill3_state       = Animator.StringToHash("Base Layer.Skill3");
	public static readonly int skill4_state       = Animator.StringToHash("Base Layer.Skill4");
	public static readonly int skill5_state       = Animator.StringToHash("Base Layer.Skill5");
	public static readonly int skill6_state       = Animator.StringToHash("Base Layer.Skill6");
	public static readonly int charge_state       = Animator.StringToHash("Base Layer.Charge");
	/// <summary>
	/// Not readonly so that the constructor can swap in the censored clip when GameCore.useCensored
	/// is set; since the field is static, the swap affects every instance.
	/// </summary>
	public static int usePortion_State   = Animator.StringToHash("Base Layer.UsePortion");
	public static readonly int misstionSuccess_State = Animator.StringToHash("Base Layer.Mission_Success");
	#endregion

	public BM_BehaviorTree()
		: base()
	{
		if (Ire.GameCore.useCensored)
			usePortion_State = Animator.StringToHash("Base Layer.UsePortionKids");

		// With these three flags the tree starts on enable, pauses on disable and restarts after
		// completing, so only explicit pauses from code stop it.
		base.StartWhenEnabled = true;
		base.PauseWhenDisabled = true;
		base.RestartWhenComplete = true;

		// Every timer is created with -1 so it starts idle; the reaction handlers arm it later
		// with AddNew, and Update advances it.
		onHitRecoverTimer = new EventTimer(-1f, OnHitRecover);
		onWakeUpFromGroggyTimer = new EventTimer(-1f, OnWakeUp);
		onReleaseStunTimer = new EventTimer(-1f, OnReleaseStun);
		shoutingTimer = new EventTimer(-1f, OnShoutingEnd);
		onEncounterCompleteTimer = new EventTimer(-1f, OnEncounterComplete);
		onWaitEndTimer = new EventTimer(-1f, OnWaitEnd);

		onBackReleaseTimer = new EventTimer(-1f, OnBack_Release_End);
		onPartReleaseTimer = new EventTimer(-1f, OnPart_Release_End);

		onSkillTimer = new EventTimer (-1f, OnSkillReady);
	}

	#region Behavior Reset
	public event OnReset OnBehaviorReset;

	public Ire.MoveController FatalTarget {
		get {
			return fatalTarget;
		}
		set {
			fatalTarget = value;
		}
	}
		
	/// <summary>
	/// Cleared on every successful pause and resume.
	/// </summary>
	private Ire.MoveController fatalTarget = null;
	/// <summary>Hold만 하고 Pause를 푸는 상황이 있음.</summary>
	private bool IsHold = false;
	public bool IsInturrupted = false;
	public bool IsPaused = false;
	public bool IsGazing = false;
	/// <summary>
	/// Puts the component back into a fresh spawn state. It records the current position as
	/// SpawnPos, clears the flags and disables the hit, groggy, stun, shouting, release and skill
	/// timers. It then drops the AI target, re-enables the tree and notifies OnBehaviorReset
	/// listeners last.
	/// </summary>
	public void Init()
	{
		SpawnPos = base.transform.position;
		IsHold = false;
		IsInturrupted = false;
		IsPaused = false;
		IsGazing = false;

		onHitRecoverTimer.Disable();
		onWakeUpFromGroggyTimer.Disable();
		onReleaseStunTimer.Disable();
		shoutingTimer.Disable();
		onBackReleaseTimer.Disable();
		onPartReleaseTimer.Disable();
		onSkillTimer.Disable();

		aiController.ClearTargetController();

		// Calls _resumeBehavior directly, so the hold, player and HP checks in resumeBehavior
		// cannot block a reset.
		_resumeBehavior();

		if (OnBehaviorReset != null)
			OnBehaviorReset(this);
	}

	public void Reset()
	{
		Init();
	}
	#endregion

	public void OnTriggerEnter(Collider other)
	{}

	public void OnTriggerExit(Collider other)
	{}

	public void OnTriggerStay(Collider other)
	{}

	/// <summary>
	/// The first access searches child objects for an Animator, and later accesses return the
	/// cached one.
	/// </summary>
	public Animator animator
	{
		get {
			if (_animator == null)
				_animator = GetComponentInChildren<Animator>();
			return _animator;
		}
	}

	public virtual Ire.AIController aiController
	{
		get {
			if (_aiController == null)
				_aiController = GetComponent<Ire.AIController>();
			return _aiController;
		}
	}

	protected virtual UnityEngine.NavMeshAgent naviAgent
	{
		get {
			return aiController.naviAgent;
		}
	}


	#region TaskAction
	/// <summary>
	/// Timers advance only here, by Time.deltaTime, so every countdown follows scaled game time.
	/// </summary>
	protected virtual void Update()
	{
		if (onHitRecoverTimer != null)
			onHitRecoverTimer.Update(Time.deltaTime);
		if (onWakeUpFromGroggyTimer != null)
			onWakeUpFromGroggyTimer.Update(Time.deltaTime);
		if (shoutingTimer != null)
			shoutingTimer.Update(Time.deltaTime);
		if (onReleaseStunTimer != null)
			onReleaseStunTimer.Update(Time.deltaTime);
		if (onEncounterCompleteTimer != null)
			onEncounterCompleteTimer.Update(Time.deltaTime);
		if (onWaitEndTimer != null)
			onWaitEndTimer.Update(Time.deltaTime);
		if (onBackReleaseTimer != null)
			onBackReleaseTimer.Update(Time.deltaTime);
		if (onPartReleaseTimer != null)
			onPartReleaseTimer.Update(Time.deltaTime);
		if (onSkillTimer != null)
			onSkillTimer.Update (Time.deltaTime);
		
	}

	/// <summary>
	/// A second call while IsPaused is set does nothing. The argument goes to DisableBehavior: true
	/// pauses the tree and keeps its state, false stops it. Reactions pass true, while OnDie and
	/// OnWaitStart pass false.
	/// </summary>
	public void pauseBehavior(bool pause = false)
	{
		if (IsPaused)
			return;

		DisableBehavior(pause);
		aiController.Stop();

		IsPaused = true;
		fatalTarget = null;
	}

	/// <summary>
	/// A held tree never resumes, and neither does a player without UseAI. A forced resume skips
	/// the timer and HP checks, and first plays Base Layer.Wakeup if the animator sits in Wait. An
	/// unforced resume waits for the encounter and stun timers and only re-enables a living
	/// character. IsPaused is cleared whenever neither early return fires, even if a dead
	/// character's tree stays disabled.
	/// </summary>
	public void resumeBehavior (bool isForce = false)
	{
		if (IsHold) return;

		if (aiController is Ire.PlayerController && !(aiController as Ire.PlayerController).UseAI)
			return;
		
		if (isForce) {
			if (animator != null) {
				if (animator.GetCurrentAnimatorStateInfo (0).fullPathHash == wait_State && aiController.CharacterAnimation != null) {
					animator.Play (Animator.StringToHash ("Base Layer.Wakeup"), 0);
				}
			}
			_resumeBehavior();
		}
		else
		{
			if (onEncounterCompleteTimer != null && onEncounterCompleteTimer.CheckTime() > 0)
				return;
			if (onReleaseStunTimer != null && onReleaseStunTimer.CheckTime() > 0)
				return;
			if (aiController.HP.IsAlive)
			{
				_resumeBehavior();
			}
		}

		IsPaused = false;
		fatalTarget = null;
	}

	/// <summary>
	/// Any exception thrown by EnableBehavior is caught and discarded here.
	/// </summary>
	void _resumeBehavior ()
	{
		try
		{
			EnableBehavior();
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// 히트 회복시간 처리
	/// </summary>
	private EventTimer onHitRecoverTimer;
	
	/// <summary>
	/// While a hit or explode clip plays, or layer 0 is mid-transition, this re-arms for another
	/// 100 and returns. After that it resumes only if the character is alive and no groggy,
	/// shouting, stun or back-release timer is running; otherwise it leaves resuming to whichever
	/// of those timers is running.
	/// </summary>
	private int OnHitRecover()
	{
		var state = animator.GetCurrentAnimatorStateInfo(0);
		if (state.fullPathHash == hit1_State ||
		    state.fullPathHash == hit2_State ||
		    state.fullPathHash == hit3_State ||
		    state.fullPathHash == explode_State ||
			animator.IsInTransition(0)
		    )
		{
			onHitRecoverTimer.AddNew(100);
			return 0;
		}

		if (aiController.HP.IsAlive &&
			onWakeUpFromGroggyTimer.CheckTime() < 0 &&
			shoutingTimer.CheckTime() < 0 &&
			onReleaseStunTimer.CheckTime() < 0 &&
			onBackReleaseTimer.CheckTime() < 0
			)
		{
			onHitRecoverTimer.Disable();
			resumeBehavior();
		}
		return 0;
	}

	private EventTimer onReleaseStunTimer;
	/// <summary>
	/// Defers to back release by returning without disabling this timer. For a living character it
	/// resumes first and then calls ReleaseStun.
	/// </summary>
	private int OnReleaseStun()
	{
		if (onBackReleaseTimer.CheckTime() >= 0)
			return 0;
		if (aiController.HP.IsAlive)
		{
			resumeBehavior();
			aiController.ReleaseStun();
		}
		else
			return 0;
		onReleaseStunTimer.Disable();
		return 0;
	}

	private EventTimer onWakeUpFromGroggyTimer;
	/// <summary>
	/// Does not resume directly. It marks the tree paused and held, calls WakeUp and arms the
	/// shouting timer for 2000, so the tree stays blocked until OnShoutingEnd runs.
	/// </summary>
	private int OnWakeUp()
	{		
		if (aiController.HP.IsAlive)
		{
			IsPaused = true;
			IsHold = true;
			aiController.WakeUp();
			shoutingTimer.AddNew(2000);
		}
		onWakeUpFromGroggyTimer.Disable();
		return 0;
	}

	private EventTimer shoutingTimer;
	/// <summary>
	/// IsHold must be cleared before resumeBehavior, because resumeBehavior returns at once while
	/// the tree is held.
	/// </summary>
	private int OnShoutingEnd()
	{
		if (onBackReleaseTimer.CheckTime() >= 0)
			return 0;
		if (aiController.HP.IsAlive)
		{
			IsHold = false;
			IsPaused = false;
			resumeBehavior();
		}
		return 0;
	}

	#region ATTACK ACTION

	/// <summary>
	/// Ignores hits while held or dead, and while the stun, groggy, encounter or wait timer runs,
	/// so those states are not cut short. Otherwise it pauses and starts hit recovery at 100; each
	/// further hit calls AddNew again.
	/// </summary>
	public void OnDamage(Ire.Affect affect)
	{
		if (IsHold)
			return;
		if (!aiController.HP.IsAlive)
			return;
		if (onReleaseStunTimer.CheckTime() >= 0)
			return;
		if (onWakeUpFromGroggyTimer.CheckTime() >= 0)
			return;
		if (onEncounterCompleteTimer.CheckTime() >= 0)
			return;
		if (onWaitEndTimer.CheckTime() >= 0 )
			return;
		pauseBehavior(true);
		onHitRecoverTimer.AddNew(100);
	}

	/// <summary>
	/// hold_time is in seconds and is scaled by 1000 for the timer, so 1.5 becomes 1500. Unlike
	/// OnDamage, a stun still applies while the tree is held or during an encounter.
	/// </summary>
	public void OnStun(float hold_time)
	{
		if (!aiController.HP.IsAlive)
			return;
		if (onWakeUpFromGroggyTimer.CheckTime() >= 0)
			return;
		if (onWaitEndTimer.CheckTime() >= 0 )
			return;
		pauseBehavior(true);

		onReleaseStunTimer.AddNew( hold_time * 1000 );
	}

	/// <summary>
	/// Pauses and holds before the HP check, so a dead character also ends up held. Groggy replaces
	/// any running stun timer, and when it expires OnWakeUp takes over.
	/// </summary>
	public void OnGroggy(float hold_time)
	{
		pauseBehavior(true);
		IsHold = true;

		if (!aiController.HP.IsAlive)
			return;
		if (onWaitEndTimer.CheckTime() >= 0 )
			return;
		onReleaseStunTimer.Disable();
		onWakeUpFromGroggyTimer.AddNew(hold_time*1000);
		aiController.Stop();
	}

	public void OnBack_Hold()
	{
		IsHold = true;
		pauseBehavior(true);
	}

	/// <summary>
	/// Clears IsHold but keeps the tree paused. The 100 back-release timer then waits for
	/// Back_Release to finish, and the other recovery callbacks defer while this timer runs.
	/// </summary>
	public void OnBack_Release()
	{
		IsHold = false;
		pauseBehavior(true);

		if (!aiController.HP.IsAlive)
			return;
		onBackReleaseTimer.AddNew(100);
	}

	/// <summary>
	/// Cancels any pending groggy wake-up so that it cannot end the part hold.
	/// </summary>
	public void OnPart_Hold()
	{
		pauseBehavior(true);
		IsHold = true;
		onWakeUpFromGroggyTimer.Disable();
	}

	/// <summary>
	/// Leaves IsHold set; OnPart_Release_End clears it once the animator reaches Idle or Run.
	/// </summary>
	public void OnPart_Release()
	{
		pauseBehavior(true);
		if (!aiController.HP.IsAlive)
			return;
		onReleaseStunTimer.Disable();
		onPartReleaseTimer.AddNew(100);
	}

	Ire.GameMgr _gm;
	/// <summary>
	/// The game manager is fetched through Util on first access and cached after that.
	/// </summary>
	public Ire.GameMgr GM
	{
		get {
			if (_gm == null)
			{
				_gm = Util.GetGameManager();
			}
			return _gm;
		}
	}

	public void HoldAI()
	{
		IsHold = true;
		pauseBehavior(true);
	}

	/// <summary>
	/// Clears the hold and then does an unforced resume, so the timer and HP checks still apply.
	/// </summary>
	public void ResumeAI()
	{
		IsHold = false;
		resumeBehavior();
	}

	private EventTimer onBackReleaseTimer;

	/// <summary>
	/// Polls in steps of 100 until layer 0 has left Back_Release and is not in a transition, then
	/// resumes.
	/// </summary>
	private int OnBack_Release_End()
	{
		if (animator.GetCurrentAnimatorStateInfo (0).fullPathHash == BackRelease_State || animator.IsInTransition (0))
		{
			onBackReleaseTimer.AddNew(100);
			return 0;
		}

		onBackReleaseTimer.Disable();
		resumeBehavior();
		return 0;
	}

	private EventTimer onPartReleaseTimer;
	/// <summary>
	/// There are three outcomes. A part-release clip or a transition re-arms the timer. Reaching
	/// Idle or Run disables it, clears the hold and resumes. Any other state keeps waiting, so the
	/// tree stays held until the character returns to Idle or Run.
	/// </summary>
	private int OnPart_Release_End()
	{
		var state = animator.GetCurrentAnimatorStateInfo(0);
		if (state.fullPathHash == PartRelease_State_Head ||
			state.fullPathHash == PartRelease_State_Tail ||
			state.fullPathHash == PartRelease_State_Chest || 
			animator.IsInTransition(0))
		{
			onPartReleaseTimer.AddNew(100);
			return 0;
		}
		else if (state.fullPathHash == idle_State || state.fullPathHash == run_State)
		{
			onPartReleaseTimer.Disable();
			IsHold = false;
			resumeBehavior();
		}
		else
		{
			onPartReleaseTimer.AddNew(100);
		}
		return 0;
	}

	/// <summary>
	/// 공격 스킬의 쿨타임 처리
	/// </summary>
	public bool IsSkillReady = true;
	private EventTimer onSkillTimer;

	/// <summary>
	/// cool_time is in seconds; 2.5 arms the timer with 2500, and IsSkillReady stays false until
	/// OnSkillReady runs.
	/// </summary>
	public void OnUseSkill(float cool_time)
	{
		IsSkillReady = false;
		onSkillTimer.AddNew (cool_time * 1000);
	}

	private int OnSkillReady()
	{
		IsSkillReady = true;
		return 0;
	}
	#endregion

	/// <summary>
	/// Passes false, so the tree is stopped rather than paused.
	/// </summary>
	public void OnDie(Affect affect)
	{
		pauseBehavior();
	}

	public void OnEncounter()
	{
		pauseBehavior(true);
		onEncounterCompleteTimer.AddNew(100);
	}

	private EventTimer onEncounterCompleteTimer;
	/// <summary>
	/// Re-arms while the encounter or salute clip plays or layer 0 is transitioning. After that it
	/// waits for any back release, then resumes and starts combat.
	/// </summary>
	private int OnEncounterComplete()
	{
		var state = animator.GetCurrentAnimatorStateInfo(0);
		if (state.fullPathHash == encounter_State || 
		    state.fullPathHash == salute_State ||
			animator.IsInTransition(0)
		    )
		{
			onEncounterCompleteTimer.AddNew(state.normalizedTime);
		}
		else
		{
			if (onBackReleaseTimer.CheckTime() >= 0)
				return 0;
			onEncounterCompleteTimer.Disable();
			resumeBehavior();
			aiController.StartCombat();
		}
		return 0;
	}

	public void OnWaitStart()
	{
		pauseBehavior(false);	
	}

	private EventTimer onWaitEndTimer;
	/// <summary>
	/// Keeps waiting only while DetectDistance is 0 and the wait clip or a transition is active;
	/// any nonzero detect distance ends the wait on the next tick.
	/// </summary>
	private int OnWaitEnd()
	{
		var state = animator.GetCurrentAnimatorStateInfo(0);
		if (aiController.DetectDistance == 0 &&
		    (state.fullPathHash == wait_State || 
				animator.IsInTransition(0)))
		{
			onWaitEndTimer.AddNew(100);
			return 0;
		}
		onWaitEndTimer.Disable();
		resumeBehavior();
		return 0;
	}

	/// <summary>
	/// Casts an overlap sphere on the hostile layers around the character and keeps colliders whose
	/// MoveController has HP, is alive and is targetable. It returns an empty list rather than
	/// null.
	/// </summary>
	public virtual List<MoveController> SearchAllEnemies (float distance)
	{
		int hostileLayerMask = aiController.GetHostileLayers();
		List<Ire.MoveController> resultList = new List<Ire.MoveController>();
		Collider[] colliders = Physics.OverlapSphere(aiController.CachedTransform.position, distance, hostileLayerMask);
		for (int i = 0, count = colliders.Length; i < count; ++i)
		{
			Collider collider = colliders[i];
			Ire.MoveController hostile = collider.GetComponent<Ire.MoveController>();
			if (hostile != null && hostile.HP !=null && hostile.HP.IsAlive && hostile.IsTargetable())
				resultList.Add(hostile);
		}
		return resultList;
	}

	/// <summary>
	/// Counts any collider on a hostile layer; it does not apply the alive and targetable filter
	/// that SearchAllEnemies uses.
	/// </summary>
	public virtual bool IsBeEnemiesInDistance(float distance)
	{
		int hostileLayerMask = aiController.GetHostileLayers();
		Collider[] colliders = Physics.OverlapSphere(aiController.CachedTransform.position, distance, hostileLayerMask);
		if (colliders != null && colliders.Length > 0 )
			return true;
		return false;
	}

	/// <summary>
	/// Searches only the breakable layer and returns the nearest living, targetable object, or
	/// null. The local named angle actually holds a squared distance.
	/// </summary>
	public MoveController SearchBreakable (float distance)
	{
		Ire.MoveController resultTarget = null;
		float closestDistance = float.MaxValue;
		int breakableLayerMask = 1 << LayerMask.NameToLayer("breakable");
		Collider[] colliders = Physics.OverlapSphere(aiController.CachedTransform.position, 
			distance, breakableLayerMask);
		for(int i = 0, count = colliders.Length; i < count; ++i)
		{
			Collider collider = colliders[i];
			Ire.MoveController hostile = collider.GetComponent<Ire.MoveController>();
			if (hostile != null && hostile.HP !=null && hostile.HP.IsAlive && hostile.IsTargetable())
			{
				float angle = (aiController.CachedTransform.position - hostile.CachedTransform.position).sqrMagnitude;
				if (angle < closestDistance)
				{
					closestDistance = angle;
					resultTarget = hostile;
				}
			}
		}
		return resultTarget;
	}

	public virtual MoveController ChangeRandomTarget (float distance)
	{
		List<MoveController> hostiles = SearchAllEnemies(distance);
		if (hostiles != null && hostiles.Count > 0)
		{
			// Only reached with at least one candidate, so taking one element yields a valid index
			// 0.
			return GlobalParser.TakeRandom(hostiles, 1)[0];
		}
		else
			return null;
	}

	/// <summary>
	/// Returns the hostile with the lowest HP.health. The strict less-than means a tie keeps the
	/// earlier list entry; with no hostiles in range it returns null.
	/// </summary>
	public virtual MoveController ChangeWeakestTarget (float distance)
	{
		List<MoveController> hostiles = SearchAllEnemies(distance);
		if (hostiles != null && hostiles.Count > 0)
		{
			MoveController weakestTarget = hostiles[0];
			for(int i = 0, count = hostiles.Count; i < count; ++i)
			{
				MoveController hostile = hostiles[i];
				if (weakestTarget != hostile && hostile.HP.health < weakestTarget.HP.health) {
					weakestTarget = hostile;
				}
			}
			return weakestTarget;
		}
		else
			return null;
	}

	/// <summary>
	/// Compares squared distances, which keeps the same order as real distances: enemies at 3 and 4
	/// units compare as 9 and 16.
	/// </summary>
	public virtual MoveController ChangeClosesTarget(float distance)
	{
		List<Ire.MoveController> hostiles = SearchAllEnemies(distance);
		if (hostiles != null && hostiles.Count > 0)
		{
			float closestDistance = float.MaxValue;
			MoveController closestHostile = null;
			for(int i = 0, count = hostiles.Count; i < count; ++i)
			{
				Ire.MoveController hostile = hostiles[i];
				if (closestHostile != hostile)
				{
					float angle = (aiController.CachedTransform.position - hostile.CachedTransform.position).sqrMagnitude;
					if (angle < closestDistance)
					{
						closestDistance = angle;
						closestHostile = hostile;
					}
				}
			}
			return closestHostile;
		}
		else
			return null;
	}

	public bool IsIdle()
	{
		int state = this.animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
		return state == idle_State;
	}

	public bool IsNeutral()
	{
		return _aiController.CharacterAnimation.IsNeutral();
	}
	#endregion


	#region Utility
	/// <summary>
	/// Returns the unsigned horizontal angle in degrees, from 0 to 180. The dot product is clamped
	/// to the range -1 to 1 so that rounding cannot push Acos out of its domain, and 57.29578
	/// converts radians to degrees.
	/// </summary>
	public float ABSAngle (Vector3 fwd, Vector3 targetDir)
	{
		float angle = Dot(fwd, targetDir);
		angle = Mathf.Max(Mathf.Min(angle, 1f), -1f);
		return (Mathf.Acos(angle) * 57.29578f);
	}

	/// <summary>
	/// The sign comes from the cross product's y component. With forward +Z, a target at +X gives
	/// +90 and a target at -X gives -90.
	/// </summary>
	public float Angle (Vector3 fwd, Vector3 targetDir)
	{
		float angle = this.ABSAngle(fwd, targetDir);
		Vector3 b = Cross(fwd, targetDir);
		float n = b.y;
		if (n < 0)
			return -angle;
		return angle;
	}

	/// <summary>
	/// Maps the signed result onto 0 to 360, so -90 becomes 270.
	/// </summary>
	public float ConstAngle (Vector3 fwd, Vector3 targetDir)
	{
		float angle = this.Angle(fwd, targetDir);
		if (angle < 0)
			return 360 + angle;
		return angle;
	}

	/// <summary>
	/// Vector3 is a struct, so zeroing y on the parameters leaves the caller's vectors unchanged. A
	/// purely vertical vector normalizes to zero, which gives a dot of 0 and an angle of 90.
	/// </summary>
	private float Dot (Vector3 fwd, Vector3 targetDir)
	{
		fwd.y = targetDir.y = 0;
		fwd = fwd.normalized;
		targetDir = targetDir.normalized;
		return Vector3.Dot(fwd, targetDir);
	}

	private Vector3 Cross (Vector3 fwd, Vector3 targetDir)
	{
		fwd.y = targetDir.y = 0;
		fwd = fwd.normalized;
		targetDir = targetDir.normalized;
		return Vector3.Cross(fwd, targetDir);
	}
	#endregion

	#region Behavior감소로 인한 이동한 Task 함수
	public virtual bool SearchTargetController()
	{
		return aiController.SearchTargetController();
	}

	/// <summary>
	/// Returns false during a part or back attack, groggy, stun or stiffness, or in any of the
	/// listed reaction states. If Status is null, the groggy and stun checks are skipped.
	/// </summary>
	public bool IsMovable()
	{
		if (aiController.IsPartAttacking || aiController.IsBackAttacking)
			return false;
		if (aiController.Status != null)
		{
			if (aiController.Status.IsGroggy || aiController.Status.IsAbnormalActivate(AbnormalType.Stun))
				return false;				
		}
		if (aiController.CharacterAnimation.IsStiffen())
			return false;
		int state = aiController.CharacterAnimation.GetCurrentStateNameHash();
		if ( state == encounter_State || 
			state == PartRelease_State_Chest || 
			state == PartRelease_State_Head || 
			state == PartRelease_State_Tail || 
			state == BackRelease_State || 
			state == wait_State || 
			state == phase_State || 
			state == summon_State )
			return false;
		return true;
	}
	#endregion
}
