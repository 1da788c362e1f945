namespace Ire.StateMachine
{
	/// <summary>
	/// states["이름"] 이 돌려주는 값.
	/// 애니메이터 상태 경로이면 그 상태의 진행 시간(normalizedTime, 재생 중이 아니면 -1)을 돌려주고,
	/// states["파라미터"] = () => ... 로 대입하면 그 float 파라미터의 값을 주는 함수가 된다.
	/// 상태 이벤트 등록(TransitionIn, At, ...)은 MecanimStateExtensions 로 한다.
	/// </summary>
	public delegate float MecanimStateLink();
}
