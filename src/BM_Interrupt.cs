namespace BehaviorDesigner.Runtime.Tasks
{
	// <summary>
	// 자식들을 순서대로 실행하는 시퀀스.
	// 트리가 인터럽트된 동안에도 이 태스크 아래의 액션은 멈추지 않고 계속 실행된다. (BM_ActionBase.ReturnRunning)
	// </summary>
	[TaskIcon("{SkinColor}SequenceIcon.png")]
	public class BM_Interrupt : BM_Sequence
	{
	}
}
