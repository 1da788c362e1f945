using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 플레이어 스킬 / 버프 테이블 (SystemData_Skill)
	/// </summary>
	public class PlayerSkillDataMgr
	{
		private Dictionary<SkillType, SDataSkill> skills = new Dictionary<SkillType, SDataSkill>();
		private Dictionary<SkillType, SDataSkill> buffs = new Dictionary<SkillType, SDataSkill>();

		public void Initialize(SDataSkill[] skill_data, SDataSkill[] buff_data)
		{
			skills.Clear();
			buffs.Clear();

			if (skill_data != null)
			{
				for (int i = 0; i < skill_data.Length; i++)
					skills[skill_data[i].Type] = skill_data[i];
			}

			if (buff_data != null)
			{
				for (int i = 0; i < buff_data.Length; i++)
					buffs[buff_data[i].Type] = buff_data[i];
			}
		}

		// 스킬 (없으면 같은 타입의 버프 - HUD 의 스킬 아이콘은 버프도 보여준다)
		public SDataSkill FindSkill(SkillType type)
		{
			SDataSkill data = null;
			if (!skills.TryGetValue(type, out data))
				buffs.TryGetValue(type, out data);
			return data;
		}

		public SDataSkill FindBuff(SkillType type)
		{
			SDataSkill data = null;
			buffs.TryGetValue(type, out data);
			return data;
		}

		/// <summary>
		/// 게임이 끝날 때 로드해둔 이펙트 프리팹을 놓아준다
		/// </summary>
		public void Clear()
		{
			foreach (var data in skills.Values)
				data.Clear();
			foreach (var data in buffs.Values)
				data.Clear();
		}
	}
}
