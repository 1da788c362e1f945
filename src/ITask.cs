namespace BehaviorDesigner.Runtime.Tasks
{
	/// <summary>
	/// 부모 태스크를 기억하는 태스크 (BM_ActionBase 가 부모 중에 BM_Interrupt 가 있는지 찾을 때 쓴다).
	/// </summary>
	public interface ITask
	{
		Task GetParent();
		void SetParent(Task parent);
	}
}
