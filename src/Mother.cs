/*
 * Coordinates an encounter zone that is triggered by players and runs through the states Idle,
 * Detect, Attack, Respawn and End. A player entering the trigger collider is recorded as a
 * detector, and a coroutine then checks horizontal distance every 0.5 s to move from Detect to
 * Attack or back to Idle. At each stage it calls the methods named in the ComponentBinding arrays
 * through reflection, optionally after a cutscene. It also tracks which Spawners are live in
 * spawned and which are dying in died. Once both lists are empty, EndSpawner chooses between an
 * endless respawn, the next queued respawn group, or destroying the zone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Ire
{	
	[System.Serializable]
	[RequireComponent(typeof(Collider))]
	public class Mother : MonoBehaviour
	{
		public  enum State
    	{
			None,
			Idle,
			Detect,
			Attack,
			Respawn,
			End,
		}
		
		public bool is_key = false;
		public bool auto_play = false;
		public bool auto_respawn = true;
		/// <summary>
		/// Requested once through the game manager by OnPlayBGM; the play_bgm flag keeps it from
		/// being requested twice.
		/// </summary>
		public BGM_Priority motherBGM = new BGM_Priority(string.Empty, 100);
		private	bool play_bgm;
		
		/// <summary>
		/// A value of -1 respawns without limit through InAttack. A value of 0 makes the attack
		/// bindings fire only once. Any other value falls through to the queue built from Respawn.
		/// </summary>
		public int respawn_count = 1;
		public float respawn_time = 5f;
		
		public float attack_distance = 10f;
		private float sqr_distance;
		private float sqr_outdistance;
		
		/// <summary>
		/// Threshold compared with the remaining HP passed to Hit; help is called for when 0 &lt;
		/// remain_hp &lt;= help_per.
		/// </summary>
		public float help_per = 0f;
		
		/// <summary>
		/// Cutscene indices; a negative value skips the cutscene and plays the step at once.
		/// </summary>
		public int InAttackCutscene = -1;
		public int InDetectedCutscene = -1;
		public int OnHelpCutscene = -1;
		public int OnDieCutscene = -1;
		public int OnEndCutScene = -1;
		
		public ComponentBinding[] InAttackDistance;
		public ComponentBinding[] InDetectedDistance;
		public ComponentBinding[] OutDetectDistance;
		public ComponentBinding[] OnHelpFriend;
		
		public ComponentBinding[] OnDieFriend;
		/// <summary>
		/// Flat list split into respawn groups by entries with no component; Start turns it into
		/// RespawnQueue.
		/// </summary>
		public ComponentBinding[] Respawn;
		private Queue<ComponentBinding[]> RespawnQueue = new Queue<ComponentBinding[]>();
		public ComponentBinding[] DestroySpawner;
		public ComponentBinding[] DestroyMother;
		
		/// <summary>
		/// Entries are expected to be either Spawners or Mothers; PlaySummon treats every
		/// non-Spawner entry as a Mother.
		/// </summary>
		public MonoBehaviour[] OnHelpNearFriend;
		
		/// <summary>
		/// all holds the spawners bound for the attack step. spawned holds those currently live,
		/// and died holds those killed but not yet reported finished through EndSpawner.
		/// </summary>
		private List<Spawner> all = new List<Spawner>();
		private List<Spawner> spawned = new List<Spawner>();
		private List<Spawner> died = new List<Spawner>();
		
		/// <summary>
		/// Players currently inside the trigger. It is set to null once the attack starts, which
		/// disables further trigger detection and ends distance polling.
		/// </summary>
		private List<Transform> detectors = new List<Transform>();
		
		private Tribe tribe = Tribe.None;
		
		private bool isContainPath;
		
		#region System Functions
		public State CurState
		{
			get { return curState; }
		}
		
		public Tribe Tribe
		{
			get { return tribe; }
			set { tribe = value; }
		}
		
		public Collider CachedCollider
		{
			get { return cachedCollider; }
		}
		
		public Transform CachedTransform
		{
			get { return cachedTransform; }
		}
		
        void Awake()
		{	
			isContainPath = false;
			for(int i = 0, max = InAttackDistance.Length; i < max; ++i)
			{
				ComponentBinding binding = InAttackDistance[i];
				if (binding.component != null)
				{
					// Only ItemBaseSpawner bindings are collected into all. A bound Mother still
					// marks this zone as part of a path.
					Spawner spawner = (binding.component as ItemBaseSpawner);
					if ((spawner != null) && (!all.Contains(spawner)))
					{				
						isContainPath = true;
						all.Add(spawner);
					}
					else if (binding.component is Mother)
						isContainPath = true;
				}
			}
			
			gm = Util.GetGameManager();
		}
		
		public void RemoveUnusedSpawner(Spawner spawner)
		{
			if (all.Contains(spawner))
			{
				all.Remove(spawner);
			}
			
			// When the last spawner is removed and no Mother is bound to the attack step, the zone
			// ends itself. Start then returns early if Destroy has not yet taken effect.
			if (all.Count == 0)
			{
				for(int i = 0, max = InAttackDistance.Length; i < max; ++i)
				{
					ComponentBinding binding = InAttackDistance[i];
					if (binding.component != null)
					{
						if (binding.component is Mother)
							return;
					}
				}
				
				curState = State.End;
				Object.Destroy(gameObject);
			}
		}
		
		// Use this for initialization
		void Start () 
		{
			if (curState == State.End)
				return;
			
			cachedCollider = GetComponent<Collider>();
			cachedTransform = transform;
			
			Vector3 pos = cachedTransform.position;
			pos = Util.GetGroundContact(pos);
			cachedTransform.position = pos;
			
			if ((Respawn != null) && (Respawn.Length > 0))
			{
				List<ComponentBinding> respawnList = new List<ComponentBinding>();
				for(int i = 0, max = Respawn.Length; i < max; ++i)
				{
					// An entry without a component closes the current group. For example, [A, B,
					// empty, C] queues [A, B] and then [C], and two empty entries in a row queue
					// an empty group.
					if (Respawn[i].component)
					{
						respawnList.Add(Respawn[i]);
					}
					else
					{
						RespawnQueue.Enqueue(respawnList.ToArray());
						respawnList.Clear();
					}
				}
				if (respawnList.Count > 0)
					RespawnQueue.Enqueue(respawnList.ToArray());
				respawnList = null;
			}
			
			if ((isContainPath) && (is_key))
				gm.RegisterKeyMother(this);
			
			// With attack_distance 10, the threshold is 11² = 121, so a player 8 m away on both x
			// and z (128) is still outside it.
			sqr_distance = Mathf.Pow(attack_distance + 1f, 2f);
			if (GetComponent<Collider>() is SphereCollider)
			{
				SphereCollider collider = GetComponent<Collider>() as SphereCollider;
				// A sphere of radius 5 gives (5+3)² = 64 as the squared leave distance. For any
				// other collider type this value stays 0, so any horizontal offset counts as
				// having left.
				sqr_outdistance = Mathf.Pow(collider.radius + 3f, 2f);
			}
			else if (GetComponent<Collider>() is BoxCollider)
			{
				BoxCollider collider = GetComponent<Collider>() as BoxCollider;
				if (collider.size.x > collider.size.z)
				{
					// The larger of the box's local x and z sizes is used, plus 2, before
					// squaring.
					sqr_outdistance = Mathf.Pow(collider.size.x + 2f, 2f);
				}
				else
				{
					sqr_outdistance = Mathf.Pow(collider.size.z + 2f, 2f);
				}
			}
			
			curState = State.Idle;
		}
		#endregion
		
		private IEnumerator CheckDistance()
		{
			// Polls every half second until PlayerDistance reports that a transition happened or
			// no detectors remain.
			while ((detectors != null) && (detectors.Count > 0))
			{
				if (PlayerDistance())
					break;
				
				yield return new WaitForSeconds(0.5f);
			}
			yield return 0;
		}
		
		/// <summary>
		/// Adds the bound Spawners to spawned without duplicates; components of other types are
		/// ignored.
		/// </summary>
		private void OnSpawn(ComponentBinding[] bindings)
		{
			for (int i = 0, max = bindings.Length; i < max; ++i)
			{
				ComponentBinding binding = bindings[i];
				if (binding.component != null)
				{
					Spawner spawner = (binding.component as Spawner);
					if ((spawner != null) && (!spawned.Contains(spawner)))
					{
						spawned.Add(spawner);
					}
				}
			}
		}
		
		private void OnSpawn(MonoBehaviour[] bindings)
		{
			for (int i = 0, max = bindings.Length; i < max; ++i)
			{
				MonoBehaviour component = bindings[i];
				if (component != null)
				{
					Spawner spawner = (component as Spawner);
					if ((spawner != null) && (!spawned.Contains(spawner)))
					{
						spawned.Add(spawner);
					}
				}
			}
		}
		
		private void OnDespawn(ComponentBinding[] bindings)
		{
			for (int i = 0, max = bindings.Length; i < max; ++i)
			{
				ComponentBinding binding = bindings[i];
				if (binding.component != null)
				{
					Spawner spawner = (binding.component as Spawner);
					if ((spawner != null) && (spawned.Contains(spawner)))
					{
						spawned.Remove(spawner);
					}
				}
			}
		}
		
		private void OnDespawn(MonoBehaviour[] bindings)
		{
			for (int i = 0, max = bindings.Length; i < max; ++i)
			{
				MonoBehaviour component = bindings[i];
				if (component != null)
				{
					Spawner spawner = (component as Spawner);
					if ((spawner != null) && (spawned.Contains(spawner)))
					{
						spawned.Remove(spawner);
					}
				}
			}
		}
		
		private State curState = State.None;
		private GameMgr gm;
		private Transform cachedTransform;
		private Collider cachedCollider;
		public void InDetect()
		{
			if (curState == State.Idle)
			{
				if(InDetectedCutscene >= 0)
				{
					// StartCutScene is given the step as a callback. When it returns false, the
					// step runs right away instead.
					if(!gm.StartCutScene(InDetectedCutscene, PlayInDetect))
						PlayInDetect();
				}
				else
					PlayInDetect();
			}				
		}
		
		private void PlayInDetect()
		{
			curState = State.Detect;
			
			OnSpawn(InDetectedDistance);
			BroadCastEvent(InDetectedDistance);
			
			// Polling starts only when attack_distance is set and no detector is already inside
			// attack range; if one is, PlayerDistance has already moved on to InAttack.
			if ((attack_distance > 0f) && (!PlayerDistance()))
				StartCoroutine(CheckDistance());
		}
		
		public void OutDetect()
		{
			if (curState == State.Detect)
			{
				curState = State.Idle;
				
				OnDespawn(InDetectedDistance);
				BroadCastEvent(OutDetectDistance);
				
				StopCoroutine(CheckDistance());
			}
		}
		
		public void InAttack()
		{
			// Accepted from any state other than End. Besides detection, it is also reached by
			// name through Invoke for endless respawns.
			if(curState == State.End)
				return;
			
			if(curState == State.Detect)
				StopCoroutine(CheckDistance());
			
			if (detectors!= null) 
			{
				detectors.Clear();
				detectors = null;
			}
			
			if(InAttackCutscene >= 0)
			{
				if(!gm.StartCutScene(InAttackCutscene, PlayInAttack))
					PlayInAttack();
			}
			else
				PlayInAttack();
		}
		
		private void PlayInAttack()
		{
			curState = State.Attack;
			
			if (InAttackDistance != null)
			{
				OnSpawn(InAttackDistance);
				BroadCastEvent(InAttackDistance);
				
				// With no respawn configured, the attack bindings are dropped so a later InAttack
				// does not fire them again.
				if (respawn_count == 0)
					InAttackDistance = null;
			}
			
			// The detect bindings are discarded for good once the attack begins.
			InDetectedDistance = null;
			OutDetectDistance = null;
		}
		
		public void StartCombat()
		{
			if(auto_play)
				OnPlayBGM();
			
			if (curState == State.Detect)
			{
				InAttack();
			}
		}
		
		public void Hit(float remain_hp)
		{
			// Example: with help_per 0.3, a hit leaving 0.25 calls for help. OnHelpFriend is
			// cleared after it fires, so help is called only once.
			if( (OnHelpFriend != null && OnHelpFriend.Length > 0 ) && (remain_hp > 0f) && (remain_hp <= help_per) )
			{
				if(OnHelpCutscene >= 0)
				{
					if(!gm.StartCutScene(OnHelpCutscene, PlayOnHelp))
						PlayOnHelp();
				}
				else
					PlayOnHelp();
			}
		}
		
		private void PlayOnHelp()
		{
			if (OnHelpFriend != null)
			{
				OnSpawn(OnHelpFriend);
				BroadCastEvent(OnHelpFriend);
				OnHelpFriend= null;
			}
		}
		
		/// <summary>
		/// Starts the attack step without any cutscene, summoning the bound spawners toward pos
		/// instead of just broadcasting to them.
		/// </summary>
		public void OnHelpOnNear(Vector3 pos)
		{
			if(curState == State.End)
				return;
			
			if(curState == State.Detect)
				StopCoroutine(CheckDistance());
			
			if (detectors!= null) 
			{
				detectors.Clear();
				detectors = null;
			}

			PlayOnHelpOnNear(pos);
		}
		
		private void PlayOnHelpOnNear(Vector3 pos)
		{
			curState = State.Attack;
			
			if (InAttackDistance != null)
			{
				// Call in script
				OnSpawn(InAttackDistance);
				for(int i = 0, max = InAttackDistance.Length; i < max; ++i)
				{
					ComponentBinding binding = InAttackDistance[i];
					if (binding.component != null)
					{
						if (binding.component is Spawner)
						{
							Spawner spawner = (binding.component as Spawner);
							// Spawners receive the binding's method name through OnSummon. All
							// other components have that method invoked by reflection.
							spawner.OnSummon(pos, binding.method);
						}
						else
						{
							System.Type compType = binding.component.GetType();
							compType.InvokeMember(binding.method, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, binding.component, null);
						}
					}
				}
				
				if (respawn_count == 0)
					InAttackDistance = null;
			}
			
			InDetectedDistance = null;
			OutDetectDistance = null;
		}
		
		public void PlaySummon(Vector3 pos)
		{
			if (OnHelpNearFriend != null)
			{
				OnSpawn(OnHelpNearFriend);
				for(int i = 0, max = OnHelpNearFriend.Length; i < max; ++i)
				{
					MonoBehaviour component = OnHelpNearFriend[i];
					if (component != null)
					{
						if (component is Spawner)
						{
							Spawner spawner = (component as Spawner);
							spawner.OnSummon(pos, "OnAttack");
						}
						else
						{
							Mother mother = (component as Mother);
							mother.OnHelpOnNear(pos);
						}
					}
				}
			}
		}

		public void OnRespawn()
		{
			// Runs only in the Respawn state, and each call dequeues and fires exactly one group.
			if (curState == State.Respawn && RespawnQueue != null && RespawnQueue.Count > 0)
			{
				ComponentBinding[] spawner = RespawnQueue.Dequeue();
				OnSpawn(spawner);
				BroadCastEvent(spawner);
			}
		}

		public void DieSpawner(Spawner spawner)
		{
			// Only spawners tracked in spawned are handled. OnDieFriend fires on the first such
			// death and is then cleared.
			if (spawned.Contains(spawner))
			{
				if (OnDieFriend != null)
				{
					OnSpawn(OnDieFriend);
					BroadCastEvent(OnDieFriend);
					OnDieFriend = null;
				}

				RemoveSpawner(spawner);
				died.Add(spawner);
				
				if (spawned.Count == 0)
				{
					OnDieSpawner();
				}
				else
				{
					// While other spawners are still live, each death broadcasts DestroySpawner
					// right away.
					PlayOnDie();
				}
			}
		}
		
		public void SuicideSpawner(Spawner spawner)
		{
			// A suicide during the Attack state leaves the state unchanged, so EndSpawner can
			// still choose to respawn.
			if(curState != State.Attack)
			{
				curState = State.End;
			}
            RemoveSpawner(spawner);
            
            if (spawned.Count == 0)
            {
                OnDieSpawner();
            }
		}
		
        public void RemoveSpawner(Spawner spawner)
		{
			if (spawned.Contains(spawner))
			{
				spawned.Remove(spawner);
			}
		}
		
		public void EndSpawner(Spawner spawner)
		{
			// The zone is only resolved once every live and dying spawner has finished.
			died.Remove(spawner);
			
			if ((spawned.Count == 0) && (died.Count == 0))
			{
				if(curState != State.End)
				{
					if (respawn_count == -1)
					{
						curState = State.Respawn;
						
						if (auto_respawn)
							Invoke("InAttack", respawn_time);
					}
					else if ((RespawnQueue != null) && (RespawnQueue.Count != 0))
					{
						curState = State.Respawn;
						
						if (auto_respawn)
							Invoke("OnRespawn", respawn_time);
					}
					else
					{
						curState = State.End;
						spawner.SetState(Spawner.State.End);
						
						OnDestroyMother();
					}
				}
				else // curState == State.End
				{
					OnDestroyMother();
				}
			}
		}
		
		public void OnSuicide()
		{
			curState = State.End;
			
			if (respawn_count != 0)
			{
				respawn_count = 0;
				RespawnQueue.Clear();
				CancelInvoke();
			}
			
			// The loop runs over a copy, so it stays valid even if these calls change spawned.
			List<Spawner> copiedList = new List<Spawner>(spawned);
			int count = copiedList.Count;
			if(count > 0)
			{
				for(int i = 0; i < count; ++i)
				{					
					copiedList[i].OnSuicide();
					copiedList[i].SetState(Spawner.State.End);
				}
			}
			else
				OnDestroyMother();
		}

		public void OnDelete()
		{
			if (spawned.Count > 0)
			{
				// Each pass removes the first entry, so the loop ends once spawned is empty.
				while (spawned.Count != 0)
				{
					spawned[0].Despawn();
					RemoveSpawner(spawned[0]);
				}
			}
			
			OnStopBGM();
			
			OnDestroyMother();
		}

		private void OnDieSpawner()
		{
			if (respawn_count == -1)
			{
				PlayOnDie();
			}
			else if ((RespawnQueue != null) && (RespawnQueue.Count != 0))
			{
				PlayOnDie();
			}
			else
			{
				// The key-zone death is reported only when no respawn remains.
				if (is_key)
					gm.KeyMotherDie(this);
				
				if(OnDieCutscene >= 0)
				{
					if(!gm.StartCutScene(OnDieCutscene, PlayOnDie))
						PlayOnDie();
				}
				else
					PlayOnDie();
			} 
		}
		
		private void PlayOnDie()
		{
			if (DestroySpawner != null)
			{
				BroadCastEvent(DestroySpawner);
			}
		}
		
		private void OnDestroyMother()
		{
			if (is_key)
				gm.KeyMotherEnd();
			
			if(OnEndCutScene >= 0)
			{
				if(!gm.StartCutScene(OnEndCutScene, PlayOnDestroy))
					PlayOnDestroy();
			}
			else 
				PlayOnDestroy();
			
			// After this point, IsValidPath depends only on its first branch.
			isContainPath = false;
		}
		
        private void PlayOnDestroy()
        {
            BroadCastEvent(DestroyMother);
            // Destroy takes effect at the end of the frame, so OnStopBGM below still runs.
            Destroy(gameObject);
            OnStopBGM();
        }

		private bool PlayerDistance()
		{
			if (detectors != null)
			{
				int count = detectors.Count;
				// Heights are flattened to y = 0, so the distance measured is horizontal only.
				Vector3 pos = new Vector3(cachedTransform.position.x, 0f, cachedTransform.position.z);
				for(int i = 0; i < count; ++i)
				{
					Transform detector = detectors[i];
					Vector3 targetPos = new Vector3(detector.position.x, 0f, detector.position.z);
					float distance = (pos-targetPos).sqrMagnitude;
					
					// A return of true tells CheckDistance to stop polling. That happens when the
					// attack starts, when one detector has left (only the first one per call), or
					// when detectors is null.
					if ((sqr_distance > 0f) && (distance <= sqr_distance))
					{
						InAttack();
						return true;
					}
					else if ((distance > sqr_outdistance) && (curState == State.Detect) && (detectors != null))
					{
						if ( detectors.Contains(detector) )
							detectors.Remove(detector);
						
						if (detectors.Count == 0)
							OutDetect();
						
						return true;
					}
				}
				
				return false;
			}
			return true;
		}
		
		private void BroadCastEvent(ComponentBinding[] bindings)
		{
			// Call in script
			for(int i = 0, max = bindings.Length; i < max; ++i)
			{
				ComponentBinding binding = bindings[i];
				if (binding.component != null)
				{
					System.Type compType = binding.component.GetType();
					// Calls a public, parameterless instance method by name. If no method matches,
					// reflection throws.
					compType.InvokeMember(binding.method, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, binding.component, null);
				}
			}
		}
		
		void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.black;
			Gizmos.DrawCube(this.transform.position, Vector3.one);
			Gizmos.color = Color.red;
			// Draws the configured attack_distance; the threshold actually tested is one unit
			// larger.
			Gizmos.DrawWireSphere(this.transform.position, this.attack_distance);
		}
		
		#region Collider
		void OnTriggerEnter(Collider collider)
		{
			if (detectors != null)
			{
				if (collider.CompareTag("Player") && (gm != null))
				{
					if((gm.CurProcess != GameMgr.GameProcess.WaitEnd) && (gm.CurProcess != GameMgr.GameProcess.End))
					{
						// Players are added only while the zone is Idle, and the first one added
						// starts detection.
						if(curState == State.Idle)
						{
							Transform detector = collider.transform;
							if(detectors.Contains(detector) == false)
							{
								detectors.Add(detector);
								if(detectors.Count == 1)
									InDetect();
							}
						}
					}
				}
			}
		}
        #endregion

        #region Play Music

        public void OnPlayBGM()
        {
            if (!play_bgm)
            {
                play_bgm = true;
                gm.PlayBGM(this, motherBGM.audio_id, motherBGM.priority);
            }
        }

        public void OnStopBGM()
        {
            if (play_bgm)
            {
                play_bgm = false;
                gm.StopBGM(this, motherBGM.audio_id);
            }
        }
        #endregion
        #region Checker

        public bool IsValidPath()
        {
            // A zone with spawners and no respawn counts as a valid path while it is Idle or
            // Detect, or in Attack with spawners still live. Otherwise the isContainPath flag
            // decides.
            if ((cachedCollider != null) && (all.Count > 0) && (respawn_count == 0))
            {
                if ((curState == State.Idle) || (curState == State.Detect) || ((curState == State.Attack) && (spawned.Count > 0)))
                    return true;
            }

            return isContainPath;
        }
        #endregion

    }
}
