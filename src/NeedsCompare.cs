namespace BehaviorDesigner.Runtime.Tasks
{
	/// <summary>
	/// BM_NeedsBase 조건의 비교 방법 (수치 [비교] 값)
	/// </summary>
	public enum NeedsCompare
	{
		EQUAL = 0,
		LESS,
		LESS_OR_EQUAL,
		BIGGER,
		BIGGER_OR_EQUAL,
		NOT_EQUAL,
	}
}
