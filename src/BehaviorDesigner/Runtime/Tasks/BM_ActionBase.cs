/*
 * Serves as the base for behavior-tree actions that drive an AIController. OnUpdate runs a fixed
 * gate on each tick. First a pause raised through OnPause can end the task with Success. Then a
 * paused or interrupted tree keeps it Running without doing work. Finally FixedUpdate is called at
 * most about every 0.1 s and Update on every tick. OnStart resets the timers and halts the
 * controller, and a parent link set through ITask lets FindTaskInParents walk up the tree.
 */
using UnityEngine;

using Ire;

namespace BehaviorDesigner.Runtime.Tasks
{
[System.Serializable]
[TaskIcon("{SkinColor}WaitIcon.png")]
[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
public abstract class BM_ActionBase : BehaviorDesigner.Runtime.Tasks.Action,ITask
{
	public int TaskID;
	
	/// <summary>
	/// Time.time at the previous OnUpdate. deltaTime is the gap since then, and fixedTime
	/// accumulates that gap until the 0.1 s throttle fires.
	/// </summary>
	protected float lastUpdateTime;
	protected float deltaTime;
	protected float fixedTime;
    public bool isCancelableByPauseBehavior = true;	// pause_behavior 호출시 앞단의 Action_base가 그대로 수행되는 문제 해결
	
	//------------
	private BM_BehaviorTree _behaviorTree;
	/// <summary>
	/// Looked up once from the same GameObject and cached; aiController and ReturnRunning both go
	/// through it.
	/// </summary>
	protected BM_BehaviorTree behaviorTree
	{ 
		get 
		{
			// find it if necessary
			if (_behaviorTree == null)
				_behaviorTree = gameObject.GetComponent<BM_BehaviorTree>();
			return _behaviorTree;
		}
	}
	
	protected AIController aiController
	{
		get { return behaviorTree.aiController; }
	}

	private Animator _animator;
	protected Animator animator
	{ 
		get 
		{
			// find it if necessary
			if (_animator == null)
				_animator = gameObject.GetComponentInChildren<Animator>();
			return _animator;
		}
	}
	
	protected bool isPaused;
	//------------
	
	protected BM_ActionBase()
	{
		
	}
	
	public override void OnAwake()
	{

	}
	
	public override void OnStart()
	{
		base.OnStart();

		// The ID is taken again on every start, from the task instance's hash code.
		TaskID = this.GetHashCode();
		isPaused = false;
		
		lastUpdateTime = Time.time;
		// Starting at 0.1 makes the first OnUpdate with any elapsed time pass the greater-than-0.1
		// test, so FixedUpdate fires on the first tick.
		fixedTime = 0.1f;

		// 정지
		aiController.Move(Vector3.zero);
	}

	public override void OnEnd()
	{
		isPaused = false;
	}
	
	protected virtual TaskStatus Update()
	{
		return TaskStatus.Running;
	}
	
	protected virtual TaskStatus FixedUpdate(float deltaTime)
	{
		return TaskStatus.Running;
	}

	/// <summary>
	/// Turns a pause received through OnPause into Success, stopping the controller, so a
	/// cancelable action ends instead of resuming where it was.
	/// </summary>
	protected virtual TaskStatus ReturnSuccess()
	{
        if (isCancelableByPauseBehavior && isPaused)
        {
            aiController.Stop();
            return TaskStatus.Success;
        }

	    return TaskStatus.Running;
	}
	
	protected virtual bool ReturnRunning()
	{
		if (behaviorTree.IsPaused)
			return true;
		
		// interrupt 처리
        if (behaviorTree.IsInturrupted
            && FindTaskInParents<BM_Interrupt>() == null)
            return true;
        
        return false;
	}
	
	private Task parentTask;
	/// <summary>
	/// Walks up through ITask.GetParent starting from the link set by SetParent. It returns the
	/// first ancestor of type T, or null when there is no link. Each ancestor on the way must
	/// implement ITask, or the cast throws.
	/// </summary>
	protected Task FindTaskInParents<T>()
	{
		var match = (Task)null;

		var task = parentTask;
		while (task != null)
		{
			if (task is T)
			{
				match = task;
				break;				
			}

		    task = ((ITask)task).GetParent();
		}

		return match;
	}
	
	public override TaskStatus OnUpdate()
	{
		base.OnUpdate();
		
		deltaTime = Time.time - lastUpdateTime;
		fixedTime += deltaTime;
		lastUpdateTime = Time.time;
		
		var trueStatus = ReturnSuccess();
		if(trueStatus != TaskStatus.Running)
			return trueStatus;
		
		if (ReturnRunning())
			return TaskStatus.Running;
		
		// With 16 ms frames, fixedTime reaches 0.112 after seven ticks, so FixedUpdate runs about
		// every seventh frame with the summed time.
		if (fixedTime > 0.1f)
		{
			var taskStatus = FixedUpdate(fixedTime);
			fixedTime = 0;
            
			// A Running result from FixedUpdate falls through, so Update still runs on the same
			// tick.
			if(taskStatus == TaskStatus.Failure || taskStatus == TaskStatus.Success)
				return taskStatus;
		}

		return Update();
	}

	public override void OnPause(bool paused)
	{
		base.OnPause(paused);	
			
		isPaused = paused;
	}
			
	#region ITask
	public Task GetParent()
	{
		return parentTask;
	}

	public void SetParent(Task parent)
	{
		this.parentTask = parent;
	}

	public bool IsSuccess()
	{
		// Always reports success, whatever the task's state.
		return true;
	}	
	#endregion
}
}
