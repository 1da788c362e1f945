/*
 * Gives an AI character on top of MoveController its combat and navigation plumbing: Init caches
 * the NavMeshAgent and behavior tree, and StartCombat/EndCombat switch the detection radius
 * between 10000 and 0. SearchTargetController keeps or drops the current target and otherwise
 * picks the nearest live, targetable hostile found inside that radius. Death and falling both shut
 * the nav agent down before the behavior tree is told. The many empty virtual methods are hooks
 * for subclasses to fill in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    public class AIController : MoveController
    {
		public BM_BehaviorTree	behaviorTree;
		/// <summary>
		/// Queue of integer commands kept on the controller; it is public so other components can
		/// feed or drain it.
		/// </summary>
		public Queue<int>		commandQueue = new Queue<int>();

		public GameObject[]		patrolPoints { get; protected set; }
		
		protected float	moveCapacity = 1f;
		/// <summary>
		/// Radius used by GetProximateTarget. It stays 0 until StartCombat runs, which means no
		/// target search reaches beyond the agent's own position before combat.
		/// </summary>
		protected float detectDistance = 0f;
		public float DetectDistance
		{
			get { return detectDistance; }
		}
		public float speedRun = 1f;
		public float speedWalk = 0.5f;
		public float speedRightStep = 0.5f;
		
		public string custom_state_name = string.Empty;
		public bool enableChase = true;
		public bool enableWeaving = true;
		public bool enableAttack = true;
		public bool enableFlee = true;
		public bool enableBackAttackLoop = false;
		
		protected override void Init()
		{	
			base.Init();	
				
			// Off-mesh links are not crossed automatically, so any jump or drop across a link has
			// to be driven by code rather than by the agent.
			naviAgent = GetComponent<NavMeshAgent>();
			if(naviAgent != null)
            {
				naviAgent.autoTraverseOffMeshLink = false;
            }
				
			behaviorTree = GetComponent<BM_BehaviorTree>();
			if(behaviorTree != null)
			{
				// Passing false un-pauses the tree as soon as the controller initializes.
				behaviorTree.pauseBehavior(false);
			}
		}
		
		public override void Reset()
		{
			base.Reset();
			
			// 패트롤 지점 초기화
			patrolPoints = null;
			
			if(behaviorTree != null)
				behaviorTree.Reset();
		}
		
		protected override void Update()
		{
			base.Update();
			
			if(characterController != null)
			{
				Vector3 rot = cachedTransform.eulerAngles;
				if(rot.x < 315f || 45f < rot.x)
				{
					// Only the pitch is cleared; yaw and roll from the current euler angles are
					// written back unchanged.
					rot.x = 0;
					cachedTransform.rotation = Quaternion.Euler(rot);
				}
			}					
		}
		
		protected virtual void LateUpdate()
		{
			// Ground checks run only for a living agent that moves through a CharacterController.
			if(hp != null && hp.IsAlive && characterController != null)
            {
				CheckGround();
            }
		}
		
		public override void OnDie(Affect_Damage affect)
		{
			base.OnDie(affect);
			// The agent is stopped and disabled before the behavior tree hears of the death, so no
			// navigation order issued on the same frame moves the body.
			DisableNaviAgent();
			// This resets detectDistance to 0, which means a later GetProximateTarget call finds
			// nothing.
			EndCombat();
			backAttackTo = null;
			
			if (behaviorTree != null)
			{
				behaviorTree.OnDie(affect);
			}
		}
		
		public NavMeshAgent naviAgent {get; set;}
		
		public virtual void WakeUp()
		{
			
		}
		
		public virtual void StartCombat()
		{
			detectDistance = 10000f;
            behaviorTree.resumeBehavior(true);
			
			if(spawner != null)
			{
				spawner.OnStartCombat();
			}
		}
		public void StartCombat(Transform target)
		{
			StartCombat();
		}
		
		public virtual void EndCombat()
		{
			detectDistance = 0f;
		}
		
		/// <summary>
		/// Returns true when a usable target is held after the call. A held target that is no
		/// longer targetable is cleared, and the method returns false without searching again on
		/// the same call; the search only runs when no target is held.
		/// </summary>
		public virtual bool SearchTargetController()
		{
			if(!hp.IsAlive)
				return false;
			if(gm == null)
				return false;
			
			if(targetController != null)
			{
				if(!targetController.IsTargetable())
				{
					ClearTargetController();
					return false;
				}
				
				return true;
			}
			else
			{
				MoveController target = GetProximateTarget();
				
				if(target != null)
				{
					SetTargetController(target);
					return true;
				}
			}
			
			return false;
		}
		
		public MoveController GetProximateTarget()
		{
			MoveController target = null;
			// The comparison uses squared distances, so no square root is taken. For example, a
			// hostile at 3 m (9) beats one at 4 m (16).
			float closedist = float.MaxValue;
			
			var hostileLayers = GetHostileLayers();
			Collider[] enemies = Physics.OverlapSphere(cachedTransform.position, DetectDistance, hostileLayers);
			for(int i = 0, max = enemies.Length; i < max; ++i)
			{
				MoveController enemy = enemies[i].GetComponent<MoveController>();
				// A collider counts only if it carries a MoveController with a live HP component
				// that reports itself targetable.
				if(enemy != null && enemy.HP != null && enemy.HP.IsAlive && enemy.IsTargetable())
				{
					float dist = (cachedTransform.position - enemy.CachedTransform.position).sqrMagnitude;
					if(dist < closedist)
					{
						closedist = dist;
						target = enemy;
					}
				}
			}
			return target;
		}
		
		protected override void StartFall()
		{
			base.StartFall();
			DisableNaviAgent();
		}
		
		public virtual void SetPlayerCommand(Vector3 move_input, Command cmd)
		{
			
		}
		
		public virtual void SetAICommand(Vector3 move_input, Command cmd)
		{
			
		}
		
		public virtual void OnSpawned()
		{
			
		}
		
		public virtual void OnDespawned()
		{
			
		}
		
		public virtual bool LookTarget()
		{
			return true;
		}
		
		public virtual void MoveTo(Vector3 pos, Vector2 runAni, float naviSpeed = 1, float CommandSpeed = 1, bool isUpdateRotion = true, Command otherMotion = Command.None)
		{
			
		}
		
		protected virtual void NaviStart(Vector3 pos, float speed, bool isUpdateRotion)
		{
			
		}
		
		public virtual void Attack(Command[] cmds)
		{
			
		}
		
		public virtual void Wait()
		{
			
		}
		
		protected void EnableNaviAgent()
		{
			if(naviAgent == null)
				return;
				
			naviAgent.enabled = true;
		}
		
		protected void StopNaviAgent()
		{
			if(naviAgent == null)
				return;
			
			// Stop is only issued while the agent is placed on a NavMesh, since Unity rejects Stop
			// on an agent that is not.
			if(naviAgent.isOnNavMesh)
				naviAgent.Stop();
		}
		
		protected void DisableNaviAgent()
		{
			if(naviAgent == null)
				return;
			
			// The agent is stopped first so it has no leftover path when it is enabled again.
			StopNaviAgent();
			
			naviAgent.enabled = false;
		}
		
		public virtual PlayerController GetLocalPlayer()
		{
			if(gm != null)
                return gm.LocalPlayer;

            return null;
		}
    }
}
