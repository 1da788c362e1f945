/// <summary>
/// 캐릭터 명령 (애니메이터 "Command" 파라미터 값)
/// 0 은 어떤 명령도 아니다 (애니메이터 파라미터의 초기값).
/// </summary>
public enum Command
{
	None = -1,

	Attack1 = 1,
	Attack2,
	Skill1,
	Skill2,
	Skill3,
	Skill4,
	Skill5,
	Skill6,
	Guard,
	Evade,
	ForwardStep,
	BackStep,
	LeftStep,
	RightStep,
	Run,
	Move,
	Hold,
	UsePortion,
}
