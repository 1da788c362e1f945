/*
 * Drives a camp screen for a league hunt mode: the player sees their league, points, rank and win
 * record, picks one of up to three listed opponents to fight for a bone cost, and can open a
 * league ranking list. ViewSection first loads the hunt tables from an asset bundle and only then
 * asks the server for the opponent list; the OnGetSalation callback fills the screen, derives the
 * price from the player's rank, calls the base ViewSection (which runs Init) and starts a season
 * countdown. Clicking an opponent stores it in match, and the create response hands the chosen
 * quest to GameMgr before entering the game. Clear and CloseRank both empty the ranking scroll
 * panel while keeping its bracket header controls.
 */
using BMNet;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	public class Salvation : Section
	{
		public dfPanel leagueInfo;

		public dfPanel rankInfo;

		public dfPanel corrupt1;

		public dfPanel corrupt2;

		public dfPanel corrupt3;

		public dfLabel leagueTime;

		public dfSprite league;

		public dfLabel leagueStr;

		public dfLabel nickname;

		public dfLabel record;

		public dfLabel faith;

		public dfLabel presetName;

		public dfScrollPanel rankList;

		/// <summary>
		/// Preset slot shown on the preset label; -1 sits before slot 0 in the Next/Previous cycle
		/// and is reset on each Init.
		/// </summary>
		private int select_slot = -1;

		/// <summary>
		/// Header controls for the six rank brackets; index i matches REWARDGROUP(i+1) in
		/// OnGetSalation and the group passed to SetRankGroup. They live inside rankList and must
		/// survive its clearing.
		/// </summary>
		public dfControl[] rank_group;

		public dfLabel bloodyday;

		private SDataQuest cur_quest;

		private SalvationData match;

		private Res_GetSalvationList packet;

		private SalvationTaskViewer viewer;

		/// <summary>
		/// Seconds left in the season, counted down by CheckLeague.
		/// </summary>
		private int remain_league;

		private byte league_type;

		/// <summary>
		/// Bone cost of starting a hunt, set by SetPrice from the player's rank.
		/// </summary>
		private int price;

		protected override void Awake()
		{
			base.Awake();
			leagueInfo.IsVisible = false;
			rankInfo.IsVisible = false;
		}

		public override void ViewSection()
		{
			// Closing stays disabled until Init runs after the server reply, and is re-enabled
			// there.
			CampMgr.Instance.EnableClose(false);
			// Init reads this viewer's RemainSec, so it must be found before the load finishes.
			viewer = UnityEngine.Object.FindObjectOfType<SalvationTaskViewer>();
			StartCoroutine(LoadSalvationData());
		}

		protected override void Init()
		{
			base.Init();
			select_slot = -1;
			SetPreset();
			bloodyday.IsVisible = (viewer.RemainSec() > 0);
			CampMgr.Instance.EnableClose(true);
		}

		private IEnumerator LoadSalvationData()
		{
			string data_key = "salvation.10birds";
			yield return ResourcesMgr.LoadAssetBundle(data_key);
			SystemData_CorruptHunt salvation = (ResourcesMgr.GetAssetBundle(data_key, "SystemData_CorruptHunt") as SystemData_CorruptHunt);
			// The table must be initialised before the server reply, because OnGetSalation looks
			// up the league's rewards in it.
			SystemDataMgr.Instance.CorruptHuntMgr.Initialize(salvation.data);
			ResourcesMgr.UnloadAssetBundle(data_key);
			WebController.Instance.GetSalvation(OnGetSalation);
		}

		private void OnGetSalation<T>(T data)
		{
			// The reply can arrive after the player has switched screens; in that case the loaded
			// tables are released through Clear instead of filling a hidden screen.
			if (CampMgr.Instance.CurSection.GetType() == typeof(Salvation))
			{
				packet = (data as Res_GetSalvationList);
				SDataCorruptHunt sDataCorruptHunt = SystemDataMgr.Instance.CorruptHuntMgr.Find((SalvationLeagueType)packet.league_type);
				// Writes each bracket header's "Reward" label from the league's table row; headers
				// past index 5 are left as they are.
				int i = 0;
				for (int length = rank_group.Length; i < length; i++)
				{
					dfControl dfControl = rank_group[i];
					int j = 0;
					for (int count = dfControl.Controls.Count; j < count; j++)
					{
						dfControl child = dfControl.Controls[j];
						if (string.Equals(child.name, "Reward"))
						{
							dfLabel dfLabel = child as dfLabel;
							switch (i)
							{
							case 0:
								// When a bonus reward is set the format gets three values,
								// otherwise two, so the localized string must suit both shapes.
								if (sDataCorruptHunt.PeroniaRewardGroup1 > 0)
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP1"), sDataCorruptHunt.RewardGroup1, sDataCorruptHunt.PeroniaRewardGroup1, sDataCorruptHunt.GuildFameRewardGroup1);
								}
								else
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP1"), sDataCorruptHunt.RewardGroup1, sDataCorruptHunt.GuildFameRewardGroup1);
								}
								break;
							case 1:
								if (sDataCorruptHunt.PeroniaRewardGroup2 > 0)
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP2"), sDataCorruptHunt.RewardGroup2, sDataCorruptHunt.PeroniaRewardGroup2, sDataCorruptHunt.GuildFameRewardGroup2);
								}
								else
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP2"), sDataCorruptHunt.RewardGroup2, sDataCorruptHunt.GuildFameRewardGroup2);
								}
								break;
							case 2:
								if (sDataCorruptHunt.PeroniaRewardGroup3 > 0)
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP3"), sDataCorruptHunt.RewardGroup3, sDataCorruptHunt.PeroniaRewardGroup3, sDataCorruptHunt.GuildFameRewardGroup3);
								}
								else
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP3"), sDataCorruptHunt.RewardGroup3, sDataCorruptHunt.GuildFameRewardGroup3);
								}
								break;
							case 3:
								if (sDataCorruptHunt.PeroniaRewardGroup4 > 0)
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP4"), sDataCorruptHunt.RewardGroup4, sDataCorruptHunt.PeroniaRewardGroup4, sDataCorruptHunt.GuildFameRewardGroup4);
								}
								else
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP4"), sDataCorruptHunt.RewardGroup4, sDataCorruptHunt.GuildFameRewardGroup4);
								}
								break;
							case 4:
								if (sDataCorruptHunt.PeroniaRewardGroup5 > 0)
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP5"), sDataCorruptHunt.RewardGroup5, sDataCorruptHunt.PeroniaRewardGroup5, sDataCorruptHunt.GuildFameRewardGroup5);
								}
								else
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP5"), sDataCorruptHunt.RewardGroup5, sDataCorruptHunt.GuildFameRewardGroup5);
								}
								break;
							case 5:
								if (sDataCorruptHunt.PeroniaRewardGroup6 > 0)
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP6"), sDataCorruptHunt.RewardGroup6, sDataCorruptHunt.PeroniaRewardGroup6, sDataCorruptHunt.GuildFameRewardGroup6);
								}
								else
								{
									dfLabel.Text = string.Format(Util.LocalizedContentsString("REWARDGROUP6"), sDataCorruptHunt.RewardGroup6, sDataCorruptHunt.GuildFameRewardGroup6);
								}
								break;
							}
						}
					}
				}
				// Copied because CheckLeague decrements its own counter rather than the packet's.
				remain_league = packet.remain_season_end_sec;
				nickname.Text = Player.Instance.Name;
				leagueStr.Text = Util.LocalizedNameString(((SalvationLeagueType)packet.league_type).ToString().ToUpper());
				league_type = packet.league_type;
				league.SpriteName = Util.LeagueIcon((SalvationLeagueType)packet.league_type);
				if (packet.my_rank != null)
				{
					// Point total plus bracketed rank; ranks above 100 show "-" instead of a
					// number.
					faith.Text = Util.AppendString(Util.LocalizedNameString("SALVATION"), ' ', Util.ConvertNumberForm(packet.my_rank.total_point), '(', (packet.my_rank.rank > 100) ? "-" : string.Format(Util.LocalizedContentsString("RANK"), packet.my_rank.rank), ')');
					// With loop_count 0 the plain win/loss format is used; otherwise the streak
					// format takes the count as a third value, taken from the name or contents
					// string depending on whether the streak is of wins.
					if (packet.my_rank.loop_count == 0)
					{
						record.Text = string.Format(Util.LocalizedContentsString("WINLOSE"), packet.my_rank.win_count, packet.my_rank.lose_count);
					}
					else
					{
						string format = packet.my_rank.iswin ? Util.LocalizedNameString("STREAKWINLOSE") : Util.LocalizedContentsString("STREAKWINLOSE");
						record.Text = string.Format(format, packet.my_rank.win_count, packet.my_rank.lose_count, packet.my_rank.loop_count);
					}
				}
				else
				{
					faith.Text = "0";
					record.Text = "-";
				}
				// Must run before SetMatchList, which prints price on each Start button and
				// colours it by affordability.
				SetPrice();
				SetMatchList(packet.salvation_data);
				// Shows the root and panel and runs Init only now, after all labels hold server
				// data.
				base.ViewSection();
				StartCoroutine(CheckLeague());
			}
			else
			{
				Clear();
			}
		}

		/// <summary>
		/// Fills the three opponent panels from the first three list entries; a panel with no entry
		/// is hidden. Each panel's children are matched by name, so renamed controls are skipped
		/// silently.
		/// </summary>
		private void SetMatchList(List<SalvationData> list)
		{
			bool tutorial = CampMgr.Instance.IsTutorial;
			for (int i = 0; i < 3; i++)
			{
				SalvationData salvationData = null;
				if (list.Count > i)
				{
					salvationData = list[i];
				}
				dfControl dfControl = null;
				switch (i)
				{
				case 0:
					dfControl = corrupt1;
					break;
				case 1:
					dfControl = corrupt2;
					break;
				case 2:
					dfControl = corrupt3;
					break;
				default:
					return;
				}
				if (salvationData != null)
				{
					dfControl.IsVisible = true;
				}
				if (salvationData == null)
				{
					dfControl.IsVisible = false;
				}
				else
				{
					int j = 0;
					for (int count = dfControl.Controls.Count; j < count; j++)
					{
						dfControl child = dfControl.Controls[j];
						switch (child.name)
						{
						case "Name":
						{
							dfLabel nameLabel = child as dfLabel;
							nameLabel.Text = salvationData.character_name;
							break;
						}
						case "Profile":
						{
							dfSprite dfSprite = child as dfSprite;
							SDataItem sDataItem = SystemDataMgr.Instance.ItemMgr.Find(salvationData.head_item_index);
							dfSprite.SpriteName = sDataItem.IconName;
							break;
						}
						case "Reward":
						{
							dfLabel rewardLabel = child as dfLabel;
							rewardLabel.Text = Util.AppendString(Util.LocalizedNameString("SALVATION"), ' ', salvationData.win_point);
							break;
						}
						case "Message":
							child.IsVisible = false;
							break;
						case "Start":
							// An unplayed opponent gets a Start button bound to StartSalvation; a
							// played one shows only its outcome.
							if (!salvationData.isplay)
							{
								child.IsVisible = true;
								ButtonDataBinding component = child.GetComponent<ButtonDataBinding>();
								component.data = salvationData;
								component.click_binding = StartSalvation;
								dfLabel priceLabel = child.Controls[0] as dfLabel;
								priceLabel.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), price);
								if (Player.Instance.Bone >= price)
								{
									// Gold price text when the player has enough bone, red when
									// not.
									priceLabel.Color = new Color32(byte.MaxValue, (byte)194, (byte)29, byte.MaxValue);
								}
								else
								{
									priceLabel.Color = Color.red;
								}
								// The tutorial overlay is attached only to the first visible Start
								// button, since the local flag is cleared after use.
								if (tutorial)
								{
									CampMgr.Instance.PlayTutorialOverlay(child);
									tutorial = false;
								}
							}
							else
							{
								child.IsVisible = false;
							}
							break;
						case "Success":
							if (salvationData.iswin)
							{
								child.IsVisible = true;
							}
							else
							{
								child.IsVisible = false;
							}
							break;
						// Fail shows only for a played, lost match; Success covers the won case
						// and neither shows before play.
						case "Fail":
							if (!salvationData.isplay)
							{
								child.IsVisible = false;
							}
							else if (salvationData.iswin)
							{
								child.IsVisible = false;
							}
							else
							{
								child.IsVisible = true;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Brings bracket headers from index group to the last to the front of the panel's child
		/// order, so they follow the rows already added.
		/// </summary>
		private void SetRankGroup(int group)
		{
			for (int i = group; i < rank_group.Length; i++)
			{
				rank_group[i].BringToFront();
			}
		}

		/// <summary>
		/// Expects the list sorted by ascending rank. Each new row triggers SetRankGroup for its
		/// bracket: rank 1 gives 1, 2-3 gives 2, 4-10 gives 3, 11-20 gives 4, 21-50 gives 5, 51-100
		/// gives 6; e.g. rank 7 brings headers 3, 4 and 5 forward. Ranks above 100 move no header.
		/// </summary>
		private void SetRankList(List<SalvationRankData> list)
		{
			GameObject gameObject = ResourcesMgr.LoadResource("UI/Camp/SalvationRankList") as GameObject;
			int i = 0;
			for (int count = list.Count; i < count; i++)
			{
				SalvationRankData salvationRankData = list[i];
				dfControl dfControl = rankList.AddPrefab(gameObject);
				// Rows are not to raise signal events; their Info child carries the click binding.
				dfControl.AllowSignalEvents = false;
				if (salvationRankData.rank <= 1)
				{
					SetRankGroup(1);
				}
				else if (salvationRankData.rank <= 3)
				{
					SetRankGroup(2);
				}
				else if (salvationRankData.rank <= 10)
				{
					SetRankGroup(3);
				}
				else if (salvationRankData.rank <= 20)
				{
					SetRankGroup(4);
				}
				else if (salvationRankData.rank <= 50)
				{
					SetRankGroup(5);
				}
				else if (salvationRankData.rank <= 100)
				{
					SetRankGroup(6);
				}
				int j = 0;
				for (int count2 = dfControl.Controls.Count; j < count2; j++)
				{
					dfControl child = dfControl.Controls[j];
					switch (child.name)
					{
					case "Name":
					{
						dfLabel nameLabel = child as dfLabel;
						// Guild members get emblem and guild name on a first line above the
						// character name; others get the name alone.
						nameLabel.Text = ((!string.IsNullOrEmpty(salvationRankData.guild_name)) ? Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(salvationRankData.guild_emblem)), "[color #658CFF][", salvationRankData.guild_name, "][/color] ", "\n[color #E5BD80]", salvationRankData.character_name, "[/color]") : Util.AppendString("[color #E5BD80]", salvationRankData.character_name, "[/color]"));
						break;
					}
					case "RankIcon":
					{
						dfSprite dfSprite = child as dfSprite;
						switch (salvationRankData.rank)
						{
						case 1:
							dfSprite.SpriteName = "Icon_BloodPact_FirstGroup";
							break;
						case 2:
							dfSprite.SpriteName = "Icon_BloodPact_SecondGroup";
							break;
						case 3:
							dfSprite.SpriteName = "Icon_BloodPact_ThirdGroup";
							break;
						default:
							dfSprite.SpriteName = "Icon_BloodPact_OutsideGroup";
							break;
						}
						break;
					}
					case "Rank":
					{
						dfLabel rankLabel = child as dfLabel;
						// Rank number above 100 is shown as "-", matching the player's own faith
						// label.
						rankLabel.Text = ((salvationRankData.rank > 100) ? "-" : salvationRankData.rank.ToString());
						break;
					}
					case "Record":
					{
						dfLabel recordLabel = child as dfLabel;
						if (salvationRankData.loop_count == 0)
						{
							recordLabel.Text = string.Format(Util.LocalizedContentsString("WINLOSE"), salvationRankData.win_count, salvationRankData.lose_count);
						}
						else
						{
							recordLabel.Text = ((!salvationRankData.iswin) ? string.Format(Util.LocalizedContentsString("STREAKWINLOSE"), salvationRankData.win_count, salvationRankData.lose_count, salvationRankData.loop_count) : string.Format(Util.LocalizedNameString("STREAKWINLOSE"), salvationRankData.win_count, salvationRankData.lose_count, salvationRankData.loop_count));
						}
						break;
					}
					case "Point":
					{
						dfLabel pointLabel = child as dfLabel;
						pointLabel.Text = Util.AppendString(Util.LocalizedNameString("SALVATION"), ' ', salvationRankData.total_point);
						break;
					}
					case "Info":
					{
						ButtonDataBinding component = child.GetComponent<ButtonDataBinding>();
						component.data = salvationRankData;
						component.click_binding = ViewRankerInfo;
						break;
					}
					}
				}
			}
		}

		/// <summary>
		/// Entry point for a Start button; stores the opponent and shows a shortage popup instead
		/// of starting when bone is below price.
		/// </summary>
		private void StartSalvation<T>(T data)
		{
			match = (data as SalvationData);
			if (Player.Instance.Bone < price)
			{
				Popup popup = PopupMgr.AddPopup(PopupType.ONE);
				SDataLocalize sDataLocalize = SystemDataMgr.Instance.LocalizeMgr.Find("SHORTAGEBONE");
				popup.SetData(sDataLocalize.Name, sDataLocalize.Contents);
			}
			else
			{
				StartSalvation();
			}
		}

		private void StartSalvation()
		{
			// Uses the quest at the salvation index with level 1; cur_quest is kept for
			// OnCreateSalvation.
			cur_quest = SystemDataMgr.Instance.QuestMgr.Find(Util.GetSalvationIndex(), 1);
			WebController.Instance.CreateSalvation(cur_quest.Index, cur_quest.QuestLevel, price, match.character_sn, OnCreateSalvation);
		}

		private void OnCreateSalvation<T>(T data)
		{
			Res_CreateSalvation res_CreateSalvation = data as Res_CreateSalvation;
			GameMgr.QuestData = cur_quest;
			GameMgr.response = res_CreateSalvation;
			// Hunt tables are released before leaving the camp, as in Clear.
			SystemDataMgr.Instance.CorruptHuntMgr.Clear();
			CampMgr.Instance.GoToGame();
		}

		/// <summary>
		/// Undoes the screen: resets the preset choice, stops the countdown, empties the rank list
		/// and releases the hunt tables.
		/// </summary>
		protected override void Clear()
		{
			Player.Instance.InvenMgr.preset = -1;
			StopAllCoroutines();
			leagueInfo.IsVisible = false;
			// Headers are moved to the scroll panel's parent so that removing all rankList
			// children leaves them alive, then moved back.
			for (int i = 0; i < rank_group.Length; i++)
			{
				rankList.Parent.AddControl(rank_group[i]);
			}
			Util.AllRemoveChildControl(rankList);
			for (int j = 0; j < rank_group.Length; j++)
			{
				rankList.AddControl(rank_group[j]);
			}
			rankInfo.IsVisible = false;
			SystemDataMgr.Instance.CorruptHuntMgr.Clear();
			base.Clear();
		}

		/// <summary>
		/// Updates the season timer and closes the screen when it reaches zero. Above 120 seconds
		/// it sleeps in one step down to 120, then ticks each second; e.g. 3700 waits 3580 seconds,
		/// leaving 120. The label is not refreshed during the long wait.
		/// </summary>
		private IEnumerator CheckLeague()
		{
			while (true)
			{
				leagueTime.Text = string.Format(Util.LocalizedContentsString("SEASONTIMER"), Util.ConvertDetailCutTimeString(remain_league));
				if (remain_league <= 0)
				{
					Player.Instance.SalvationSeasonEnd = true;
					viewer.Init();
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("ENDHUNTSEASON"));
					CampMgr.Instance.Close();
					break;
				}
				if (remain_league <= 120)
				{
					yield return new WaitForSeconds(1f);
					remain_league--;
					continue;
				}
				int delay = remain_league - 120;
				yield return new WaitForSeconds((float)delay);
				remain_league -= delay;
			}
		}

		/// <summary>
		/// Cost by the player's rank: no rank, rank 0 or below, or over 100 costs 1; 51-100 costs
		/// 3; 11-50 costs 4; 1-10 costs 5. For example rank 37 costs 4.
		/// </summary>
		private void SetPrice()
		{
			if (packet.my_rank == null || packet.my_rank.rank <= 0 || packet.my_rank.rank > 100)
			{
				price = 1;
			}
			else if (packet.my_rank.rank > 50)
			{
				price = 3;
			}
			else if (packet.my_rank.rank > 10)
			{
				price = 4;
			}
			else
			{
				price = 5;
			}
		}

		/// <summary>
		/// Cycles forward through -1, 0, ..., PresetCount-1, then back to -1.
		/// </summary>
		public void NextPreset()
		{
			if (select_slot < Player.Instance.InvenMgr.PresetCount - 1)
			{
				select_slot++;
			}
			else
			{
				select_slot = -1;
			}
			SetPreset();
		}

		/// <summary>
		/// Reverse of NextPreset: from -1 it wraps to the last preset.
		/// </summary>
		public void PreviousPreset()
		{
			if (select_slot == -1)
			{
				select_slot = Player.Instance.InvenMgr.PresetCount - 1;
			}
			else
			{
				select_slot--;
			}
			SetPreset();
		}

		/// <summary>
		/// Also writes the choice into the inventory manager; the label falls back to the default
		/// preset name when no preset is returned.
		/// </summary>
		public void SetPreset()
		{
			Player.Instance.InvenMgr.preset = select_slot;
			ItemSet itemPreset = Player.Instance.InvenMgr.ItemPreset;
			if (itemPreset == null)
			{
				presetName.Text = Util.LocalizedNameString("DEFAULTPRESET");
			}
			else
			{
				presetName.Text = itemPreset.GetName();
			}
		}

		/// <summary>
		/// Swaps the main panel for the rank view and routes the close button to CloseRank.
		/// </summary>
		public void ViewRank()
		{
			panel.IsVisible = false;
			rankInfo.IsVisible = true;
			WebController.Instance.GetSalvationRankList(league_type, OnGetRank);
			CampMgr.Instance.SetCloseAction(CloseRank);
		}

		private void OnGetRank<T>(T data)
		{
			Res_SalvationRankList res_SalvationRankList = data as Res_SalvationRankList;
			// Sorted ascending because SetRankList places bracket headers by assuming rows arrive
			// in rank order.
			res_SalvationRankList.rank_list.Sort((SalvationRankData x, SalvationRankData y) => x.rank.CompareTo(y.rank));
			SetRankList(res_SalvationRankList.rank_list);
		}

		/// <summary>
		/// Same header-preserving clearing as Clear, then returns to the main panel.
		/// </summary>
		public void CloseRank()
		{
			for (int i = 0; i < rank_group.Length; i++)
			{
				rankList.Parent.AddControl(rank_group[i]);
			}
			Util.AllRemoveChildControl(rankList);
			for (int j = 0; j < rank_group.Length; j++)
			{
				rankList.AddControl(rank_group[j]);
			}
			panel.IsVisible = true;
			rankInfo.IsVisible = false;
		}

		public void ViewLeague()
		{
			panel.IsVisible = false;
			leagueInfo.IsVisible = true;
			CampMgr.Instance.SetCloseAction(CloseLeague);
		}

		public void CloseLeague()
		{
			panel.IsVisible = true;
			leagueInfo.IsVisible = false;
		}

		private void ViewRankerInfo<T>(T data)
		{
			SalvationRankData salvationRankData = data as SalvationRankData;
			WebController.Instance.GetFriendsInfo(salvationRankData.character_sn, OnViewRankerInfo);
		}

		private void OnViewRankerInfo<T>(T data)
		{
			Res_GetOtherCharacterData res_GetOtherCharacterData = data as Res_GetOtherCharacterData;
			UserInformation.Instance.Init(res_GetOtherCharacterData.character_data, null);
		}
	}
}
