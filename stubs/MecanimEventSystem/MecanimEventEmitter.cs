// Stand-in for MecanimEventEmitter (Mecanim Event System plug-in): names the animator controller whose events a character uses, and sends the loaded events of the state its animator plays as their times pass.
using UnityEngine;

public class MecanimEventEmitter : MonoBehaviour
{
	public Object animatorController;

	Animator animator;
	int lastState;
	float lastTime;

	void Start()
	{
		animator = GetComponent<Animator>();
	}

	void LateUpdate()
	{
		if (animator == null || animatorController == null)
			return;
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		if (info.fullPathHash != lastState || info.normalizedTime < lastTime)
		{
			lastState = info.fullPathHash;
			lastTime = -1f;
		}
		foreach (MecanimEvent e in MecanimEventManager.GetEvents(animatorController.GetInstanceID(), 0, info.fullPathHash))
		{
			if (e.normalizedTime > lastTime && e.normalizedTime <= info.normalizedTime)
				SendMessage(e.functionName, e.stringParam, SendMessageOptions.DontRequireReceiver);
		}
		lastTime = info.normalizedTime;
	}
}
