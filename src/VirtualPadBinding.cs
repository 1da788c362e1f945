using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 가상 패드(이동 스틱, 공격/방어/아이템/타겟팅 버튼)의 입력을 로컬 플레이어의 명령(SetCommand)으로 전한다.
	/// 한 번 누르는 명령은 다음 프레임에 한 번 보내고, 방어는 버튼을 뗄 때까지 계속 보낸다.
	/// </summary>
	public class VirtualPadBinding : MonoBehaviour
	{
		Command reserved = Command.None;
		bool guarding = false;
		Vector3 move_input = Vector3.zero;

		// 이동 스틱 - 민 방향 (x: 오른쪽, y: 앞)
		public void Move(Vector2 dir)
		{
			move_input = new Vector3(dir.x, dir.y, 0f);
		}

		public void Attack(Command cmd)
		{
			if (cmd == Command.Guard)
			{
				guarding = true;
			}

			reserved = cmd;
		}

		// 타겟팅 버튼 - 락온 (락온 중이면 다음 타겟)
		public void Targeting()
		{
			GameMgr gm = Util.GetGameManager();
			if (gm == null || gm.LocalPlayer == null)
				return;

			gm.LocalPlayer.OnTargeting(true);
		}

		public void StopGuard()
		{
			guarding = false;
		}

		// 물약 버튼 - 남은 물약이 있고 재사용 시간이 지났을 때만
		public void UseItem(ItemType item)
		{
			GameMgr gm = Util.GetGameManager();
			if (gm == null || gm.Recovery <= 0)
				return;

			PlayerHUD hud = PlayerHUD.Instance;
			if (hud != null && hud.CheckCooltime(Command.UsePortion) == false)
				return;

			reserved = Command.UsePortion;
		}

		void Update()
		{
			GameMgr gm = Util.GetGameManager();
			if (gm == null)
				return;

			PlayerController player = gm.LocalPlayer;
			if (player == null)
				return;

			Command cmd = reserved;
			reserved = Command.None;

			if (cmd == Command.None && guarding)
			{
				cmd = Command.Guard;
			}
			else if (cmd == Command.None && move_input != Vector3.zero)
			{
				cmd = Command.Run;
			}

			player.SetCommand(move_input, cmd, true);
		}
	}
}
