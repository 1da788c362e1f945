/*
 * Fills a comrade's name and guild labels, then attaches the gauge to that comrade.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 동료(동료, 배우, 타락자) 머리 위의 이름/길드/HP 게이지.
	/// </summary>
	public class ComradeGauge : MonsterGauge
	{
		public dfLabel guild;

		public void InitGauge(string name, string guild_name, MonsterController comrade)
		{
			monster = comrade;

			if (title != null)
			{
				title.Text = name;
			}

			if (guild != null)
			{
				guild.Text = guild_name;
				// A null or empty guild name hides the label.
				guild.IsVisible = !string.IsNullOrEmpty(guild_name);
			}

			Follow(comrade);
			Refresh();
		}
	}
}
