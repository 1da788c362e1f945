/*
 * Lists guild rank rewards. Show opens the panel and requests the list from the server. The
 * callback sorts the rows by contribution and builds one prefab row for each, and a row's Receive
 * button claims its reward. After a claim the gem total is updated and the list is rebuilt from
 * the cached rewards rather than fetched again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ire
{
	public class GuildRankRewardConfirm : MonoBehaviour
	{
		public dfPanel panel;
		public dfScrollPanel list;

		private List<BMNet.GuildRewardListData> rewards;
		private BMNet.GuildRewardListData reward;

		public void Show ()
		{
			panel.Show ();
			Init ();
		}

		#region 페이지 초기화

		private void Init ()
		{
			WebController.Instance.GetGuildRankRewardList (OnGetRankRewardList<object>);
		}

		private void OnGetRankRewardList<T> (T data)
		{
			BMNet.Res_GuildRankRewardList rankRewards = data as BMNet.Res_GuildRankRewardList;
			rewards = rankRewards.list;

			// 기여도 내림차순으로 정렬
			rewards.Sort ((x, y) =>
					{
						// Negating the comparison gives descending order: contributions 5, 20, 10
						// become 20, 10, 5. As a result, row index i shows rank i + 1.
						return -x.contribution.CompareTo (y.contribution);
					});

			SetRewardList (rewards);
		}

		private void SetRewardList (List<BMNet.GuildRewardListData> rewards)
		{
			// A null or empty list adds no rows.
			if (rewards != null && 0 < rewards.Count)
			{
				GameObject prefab = ResourcesMgr.LoadResource ("UI/Guild/GuildRankRewardList") as GameObject;
				for (int i = 0; i < rewards.Count; i++)
				{
					BMNet.GuildRewardListData reward = rewards [i];
					dfControl ctrl = list.AddPrefab (prefab);
					for (int j = 0, jmax = ctrl.Controls.Count; j < jmax; j++)
					{
						dfControl panel = ctrl.Controls [j];
						switch (panel.name)
						{
						case "Icon":
								dfSprite icon = panel as dfSprite;
								// The icon depends on sorted position: the first three rows get
								// their own group sprites, and every later row gets the
								// outside-group sprite.
								switch (i)
								{
								case 0:
										icon.SpriteName = "Icon_BloodPact_FirstGroup";
										break;					
								case 1:
										icon.SpriteName = "Icon_BloodPact_SecondGroup";
										break;					
								case 2:
										icon.SpriteName = "Icon_BloodPact_ThirdGroup";
										break;
								default:
										icon.SpriteName = "Icon_BloodPact_OutsideGroup";
										break;
								}
								break;
				
						case "Rank":
								dfLabel rank = panel as dfLabel;
								rank.Text = (i + 1).ToString ();

								break;
				
						case "Nickname":
								dfLabel nickname = panel as dfLabel;
								nickname.Text = Util.AppendString (string.Format (Util.LocalizedContentsString ("LEVEL"), reward.character_lev), ' ', reward.character_name);
								break;
				
						case "Fame":
								dfLabel fame = panel as dfLabel;
								fame.Text = Util.ConvertNumberForm (reward.contribution);
								break;
				
						case "GemReward":
								dfLabel gem = panel as dfLabel;
								gem.Text = Util.ConvertNumberForm (reward.reward_gem);
								break;
				
						case "Receive":
								// 자신일 경우만 표시
								if (WebController.Instance.character_sn == reward.character_sn && reward.is_get_reward == 0)
								{
										ButtonDataBinding binding = panel.GetComponent<ButtonDataBinding> ();
										binding.data = reward;
										binding.click_binding = Receive<object>;
								}
								else
								{
										panel.IsVisible = false;
								}
				
								break;

						}
					}
				}

				prefab = null;
			}
		}
		#endregion

		#region 보상 수령하기!

		private void Receive<T> (T data)
		{
			// The bound object is the list element itself, because `as` works only on reference
			// types. Flagging it here, before the server replies, makes the rebuild in OnReceive
			// hide this row's button.
			this.reward = data as BMNet.GuildRewardListData;
			this.reward.is_get_reward = 1;

			WebController.Instance.GetGuildRankReward (OnReceive<object>);
		}

		private void OnReceive<T> (T data)
		{
			reward = null;
			BMNet.Res_GuildRankGetReward get = data as BMNet.Res_GuildRankGetReward;
			// The old total is kept so IncreaseGem can animate from it to the server's remaining
			// gems.
			int oldgem = Player.Instance.Gem;
			Player.Instance.Gem = get.remain_gem;
			CampMgr.Instance.IncreaseGem (oldgem, Player.Instance.Gem);

			// 흠 그냥 다시 셋팅해버려 
			Util.AllRemoveChildControl (list);
			SetRewardList (rewards);
		}
		#endregion
		public void Close ()
		{
			// Rows are removed before hiding; otherwise the next Show would add new rows beside
			// the old ones.
			Util.AllRemoveChildControl (list);

			panel.Hide ();
		}
	}
}
