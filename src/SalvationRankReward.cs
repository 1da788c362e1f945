/*
 * Shows a season rank reward popup. Init writes a title from the league and rank and a gem amount,
 * plays a particle on the icon and keeps the callback. View shows the panel. Close destroys the
 * particle, hides the panel, then calls the callback once.
 */
using BMNet;
using System;
using UnityEngine;

namespace Ire
{
	public class SalvationRankReward : MonoBehaviour
	{
		public dfPanel panel = null;
		public dfLabel title = null;
		public dfControl icon = null;
		public dfLabel reward = null;

		private Action receiver = null;
		private GameObject particle = null;

		public void Init(RankRewardData reward, Action receiver)
		{
			// SEASONREWARD is formatted with the upper-cased localized league name and the
			// player's rank.
			title.Text = string.Format(Util.LocalizedContentsString("SEASONREWARD"), Util.LocalizedNameString(((SalvationLeagueType)reward.league_type).ToString().ToUpper()), reward.rank);
			this.reward.Text = Util.AppendString(reward.reward_count, Util.LocalizedNameString("GEM"));
			
			particle = Util.PlayParticle("Particle/UI/UI_Salvation_Reward_01", icon.CachedTransform);

			this.receiver = receiver;
		}

		public void View()
		{
			panel.IsVisible = true;
		}

		public void Close()
		{
			Clear();

			if (receiver != null)
			{
				// The callback is cleared after use, so a repeated Close does not run it again.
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
