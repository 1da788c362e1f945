/*
 * Shows a league reward popup. Init fills the league title, icon and reward text from
 * RankRewardData, whose league_type is cast to SalvationLeagueType. It also starts a particle on
 * the icon and stores the callback. Init does not show the panel; View does that. Close destroys
 * the particle, hides the panel and runs the callback once.
 */
using BMNet;
using System;
using UnityEngine;

namespace Ire
{
	public class SalvationLeagueReward : MonoBehaviour
	{
		public dfPanel panel = null;
		public dfLabel title = null;
		public dfSprite icon = null;
		public dfLabel reward = null;

		private GameObject particle = null;
		private Action receiver = null;

		public void Init(RankRewardData reward, Action receiver)
		{
			title.Text = Util.LocalizedNameString(((SalvationLeagueType)reward.league_type).ToString().ToUpper());
			icon.SpriteName = Util.LeagueIcon((SalvationLeagueType)reward.league_type);
			// The ELEVATIONSTATUS text is formatted with the localized league name and the reward
			// count.
			this.reward.Text = string.Format(Util.LocalizedContentsString("ELEVATIONSTATUS"), Util.LocalizedNameString(((SalvationLeagueType)reward.league_type).ToString()), reward.reward_count);

			particle = Util.PlayParticle("Particle/UI/UI_League_Reward_01", icon.CachedTransform);

			this.receiver = receiver;
		}

		public void View()
		{
			panel.IsVisible = true;
		}

		public void Close()
		{
			Clear();

			// Clear runs first, so the particle and panel are gone before the callback runs; the
			// callback is then cleared so it fires only once.
			if (receiver != null)
			{
				receiver();
				receiver = null;
			}
		}

		public void Clear()
		{
			if (particle != null) Destroy(particle);

			panel.IsVisible = false;
		}
	}
}
