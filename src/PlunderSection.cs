/*
 * Runs the camp's plunder screen. It has three slot panels (mine, catacomb, refinery) that show
 * plunders the server reports as running, count them down once a second, and let the player claim
 * the reward. A search flow runs from a target list to a friend-summon list, then creates the
 * plunder and switches to the game. ViewSection asks the server for plunder state, and only its
 * callback, after filling the panels, calls base.ViewSection. SearchTarget stores the player's own
 * expedition in a field that Research and OnSearchTarget read; CloseTarget and Clear reset it. The
 * friend selection list and button map are shared by SetFriends, SelectFriend and every close or
 * reset path, which clear them together.
 */
namespace Ire
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;

	public class PlunderSection : Section
	{
		/// <summary>
		/// Slot panels whose children are matched by name in SetPlunder and SetPlunderData, so
		/// child names such as "Get", "Progress Bar", "Time" and "Reward" must match those switch
		/// cases.
		/// </summary>
		public dfPanel mine;
		public dfPanel catacomb;
		public dfPanel refinery;

		public dfTextureSprite mine_back;
		public dfTextureSprite catacomb_back;
		public dfTextureSprite refinery_back;

		/// <summary>
		/// Cost labels filled by SetPrice; research_price shows the re-search cost of the
		/// expedition currently being searched, set in OnSearchTarget.
		/// </summary>
		public dfLabel mine_price;
		public dfLabel catacomb_price;
		public dfLabel refinery_price;
		public dfLabel research_price;

		public dfPanel friends;
		public dfScrollPanel friends_list;
		public dfLabel summon_count;

		public dfPanel targets;
		public dfScrollPanel target_list;

		public dfLabel msg;
		public dfPanel message;
		public dfScrollPanel msg_list;

		public dfLabel presetName;

		public RewardConfirm reward_confirm;

		/// <summary>
		/// 약탈 정보
		/// </summary>
		private BMNet.ExpeditionInfo expedition;

		/// <summary>
		/// 돋보기 정보
		/// </summary>
		private BMNet.PlunderTarget target_plunder;

		/// <summary>
		/// Maps a friend's character_sn to that friend's Summon button so SelectFriend can restyle
		/// it; SetFriends skips any friend already present as a key, so this must be cleared before
		/// the list is rebuilt.
		/// </summary>
		private Dictionary<long, dfControl> friends_control = new Dictionary<long, dfControl>();
		/// <summary>
		/// Character numbers chosen for summoning, capped at two by SelectFriend and sent with
		/// CreatePlunder.
		/// </summary>
		private List<long> summon_friends = new List<long>();

		/// <summary>
		/// Index of the chosen plunder message, taken from the server response or from the checked
		/// box in SetMessage; ViewMessage matches it against checkbox positions.
		/// </summary>
		private byte cur_msg;
		/// <summary>
		/// Preset index cycled by NextPreset and PreviousPreset; -1 stands for no preset, which
		/// SetPreset shows with the default preset name.
		/// </summary>
		private int select_slot = -1;
		/// <summary>
		/// Views the section.
		/// </summary>
		public override void ViewSection()
		{
			// Closing stays disabled while the plunder request is outstanding; Init turns it back
			// on.
			CampMgr.Instance.EnableClose(false);

			// Sub-panels start hidden so the section opens on the three slots.
			friends.IsVisible = false;
			targets.IsVisible = false;
			message.IsVisible = false;

			mine_back.Texture = ResourcesMgr.LoadResource("UI/Plunder/Background_Mine_For_Plunder") as Texture2D;
			catacomb_back.Texture = ResourcesMgr.LoadResource("UI/Plunder/Background_Catacomb_For_Plunder") as Texture2D;
			refinery_back.Texture = ResourcesMgr.LoadResource("UI/Plunder/Background_Refinery_For_Plunder") as Texture2D;

			// Everything else about the slots is filled in by OnGetPlunder when the response
			// arrives.
			WebController.Instance.GetPlunder(OnGetPlunder);
		}
		
		/// <summary>
		/// 섹션 초기화 (스테이지 정보 로딩 후 호출)
		/// </summary>
		protected override void Init()
		{
			base.Init();

			// For each slot, the viewer's Task, when present, supplies the expedition index and
			// level used to look up that slot's plunder cost.
			MineTaskViewer mine_pos = UnityEngine.Object.FindObjectOfType<MineTaskViewer>();
			if (mine_pos.Task != null)
			{
				SDataExpedition mine_data = SystemDataMgr.Instance.ExpeditionMgr.Find(mine_pos.Task.expedition_index, mine_pos.Task.expedition_level);
				mine_price.Text = SetPrice(mine_data.PlunderGold, mine_data.PlunderBone);
			}
			
			CatacombTaskViewer catacomb_pos = UnityEngine.Object.FindObjectOfType<CatacombTaskViewer>();
			if (catacomb_pos.Task != null)
			{
				SDataExpedition catacomb_data = SystemDataMgr.Instance.ExpeditionMgr.Find(catacomb_pos.Task.expedition_index, catacomb_pos.Task.expedition_level);
				catacomb_price.Text = SetPrice(catacomb_data.PlunderGold, catacomb_data.PlunderBone);
			}
			
			RefineryTaskViewer refinery_pos = UnityEngine.Object.FindObjectOfType<RefineryTaskViewer>();
			if (refinery_pos.Task != null)
			{
				SDataExpedition refinery_data = SystemDataMgr.Instance.ExpeditionMgr.Find(refinery_pos.Task.expedition_index, refinery_pos.Task.expedition_level);
				refinery_price.Text = SetPrice(refinery_data.PlunderGold, refinery_data.PlunderBone);
			}

			// During the tutorial the overlay is advanced as the section opens.
			if (CampMgr.Instance.IsTutorial)
			{
				CampMgr.Instance.NextTutorialOverlay();
			}

			// The preset choice resets to none each time the section initialises, and SetPreset
			// pushes that into the inventory manager.
			select_slot = -1;
			SetPreset();
			CampMgr.Instance.EnableClose(true);
		}
		
		/// <summary>
		/// Joins a gold part and a bone part with a space, each part being an icon markup plus the
		/// amount, or empty when the amount is zero; gold 500 and bone 0 give the gold icon, "500",
		/// then a trailing space.
		/// </summary>
		private string SetPrice(int gold, int bone)
		{
			return Util.AppendString(((gold == 0) ? string.Empty : Util.AppendString(Util.SpriteMarkup("Icon_Gold"), gold)),
								' ',
								((bone == 0) ? string.Empty : Util.AppendString(Util.SpriteMarkup("Icon_Bone"), bone)));
		}
		
		private void OnGetPlunder<T>(T res_data)
		{
			// All three slots are reset to empty and their plunder flags cleared first, so any
			// slot absent from res.plunder stays in its search state.
			BMNet.Res_GetPlunder res = res_data as BMNet.Res_GetPlunder;
			cur_msg = res.plunder_massage;
			msg.Text = Util.GetPlunderMessage(cur_msg);

			CampMgr.Instance.SetPlunderState(BMNet.ExpeditionType.MINE, false);
			CampMgr.Instance.SetPlunderState(BMNet.ExpeditionType.CATACOMB, false);
			CampMgr.Instance.SetPlunderState(BMNet.ExpeditionType.REFINERY, false);

			SetPlunder(mine, null, null);
			SetPlunder(catacomb, null, null);
			SetPlunder(refinery, null, null);

			// Each entry fills the panel matching its expedition data type and starts a countdown
			// coroutine on that same ExpeditionInfo object.
			for (int i = 0, i_max = res.plunder.Count; i < i_max; ++i)
			{
				BMNet.ExpeditionInfo expedition = res.plunder[i];
				SDataExpedition data = SystemDataMgr.Instance.ExpeditionMgr.Find(expedition.expedition_index, expedition.expedition_level);
				switch (data.Type)
				{
					case BMNet.ExpeditionType.MINE:
						SetPlunder(mine, expedition, data);
						StartCoroutine(CheckTime(mine, expedition, data));
						CampMgr.Instance.SetPlunderState(BMNet.ExpeditionType.MINE, true);
						break;
					case BMNet.ExpeditionType.CATACOMB:
						SetPlunder(catacomb, expedition, data);
						StartCoroutine(CheckTime(catacomb, expedition, data));
						CampMgr.Instance.SetPlunderState(BMNet.ExpeditionType.CATACOMB, true);
						break;
					case BMNet.ExpeditionType.REFINERY:
						SetPlunder(refinery, expedition, data);
						StartCoroutine(CheckTime(refinery, expedition, data));
						CampMgr.Instance.SetPlunderState(BMNet.ExpeditionType.REFINERY, true);
						break;
				}
			}

			// The base view is shown only after the panels are filled.
			base.ViewSection();
		}

		/// <summary>
		/// With a null expedition the slot shows its Search and SearchTip controls and hides the
		/// rest; with one, it shows the detail controls and binds Get to GetReward. Expedition and
		/// Background are left untouched, and Destruct is always hidden.
		/// </summary>
		private void SetPlunder(dfPanel panel, BMNet.ExpeditionInfo expedition, SDataExpedition data)
		{
			for (int i = 0, i_max = panel.Controls.Count; i < i_max; ++i)
			{
				dfControl control = panel.Controls[i];
				
				switch (control.name)
				{
					case "Expedition":
						continue;
					case "Destruct":
						control.IsVisible = false;
						continue;
					case "Progress Bar":
						dfProgressBar progress = control as dfProgressBar;
						progress.MinValue = 0;
						// Callers pass expedition and data together, both null or both set; a null
						// data gives the bar a placeholder maximum of 1.
						progress.MaxValue = (data == null) ? 1 : expedition.total_sec;
						control.IsVisible = (expedition != null);
						continue;
					case "Get":
						if (expedition != null)
						{
							ButtonDataBinding btn = control.GetComponent<ButtonDataBinding>();
							btn.data = expedition;
							btn.click_binding = GetReward;
							control.IsVisible = true;
						}
						else
						{
							control.IsVisible = false;
						}
						continue;
					case "Background":
						continue;
					case "SearchTip":
					case "Search":
						control.IsVisible = (expedition == null);
						continue;
					default:
						control.IsVisible = (expedition != null);
						continue;
				}
			}
		}
		
		/// <summary>
		/// Refreshes the panel, then decrements remain_sec on the shared ExpeditionInfo once per
		/// second, with one last refresh at zero; remain 3 displays 3, 2, 1, then 0. GetReward
		/// later reads the same decremented object through the Get binding.
		/// </summary>
		private IEnumerator CheckTime(dfPanel panel, BMNet.ExpeditionInfo expedition, SDataExpedition data)
		{
			while (expedition.remain_sec > 0)
			{
				SetPlunderData(panel, expedition, data);
				--expedition.remain_sec;
				yield return new WaitForSeconds(1);
			}
			
			SetPlunderData(panel, expedition, data);
		}

		private void SetPlunderData(dfPanel panel, BMNet.ExpeditionInfo expedition, SDataExpedition data)
		{
			int panel_count = panel.Controls.Count;
			
			// Elapsed seconds, clamped at zero in case remain_sec exceeds total_sec.
			float pass_time = expedition.total_sec - expedition.remain_sec;
			pass_time = Mathf.Max(pass_time, 0);
			
			for (int i = 0; i < panel_count; ++i)
			{
				dfControl control = panel.Controls[i];
				
				switch (control.name)
				{
					case "Name":
						dfLabel name = control as dfLabel;
						name.Text = expedition.plunder_name;
						continue;
					case "Reward":
						dfLabel reward = control as dfLabel;
						string icon_txt = string.Empty;
						// Experience rewards get no icon; other reward types get a sprite named
						// "Icon_" plus the type.
						if (data.RewardType != BMNet.RewardType.EXP)
						{
							icon_txt = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", data.RewardType)), ' ');
						}
						float reward_amount = data.RewardAmount;
						// The reward grows with elapsed time: amount 40, total 100, remain 25
						// gives 40 × 75/100 = 30.
						reward.Text = Util.AppendString(icon_txt, Mathf.FloorToInt(reward_amount * (pass_time / expedition.total_sec)));
						continue;
					case "Progress Bar":
						dfProgressBar progress = control as dfProgressBar;
						progress.MinValue = 0;
						progress.MaxValue = (float)expedition.total_sec;
						progress.Value = pass_time;
						continue;
					case "Time":
						dfLabel time = control as dfLabel;
						time.Text = Util.ConvertDetailTimeString(expedition.remain_sec);
						continue;
					case "Get":
						// Claiming is enabled only for status 2 once the countdown has reached
						// zero; otherwise the button stays disabled on every tick.
						if (expedition.expedition_status == 2 && expedition.remain_sec <= 0)
						{
							control.IsEnabled = true;
						}
						else
						{
							control.IsEnabled = false;
						}
						continue;
				}
			}
		}

		private void SetFriends()
		{
			// Builds one row per friend not already listed and pre-selects up to two summonable
			// friends.
			GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/SummonFriendsList") as GameObject;


			DateTime now = DateTime.Now;
			List<BMNet.FriendsData> friends = new List<BMNet.FriendsData>(Player.Instance.Friends);
			// Friends who can be summoned now (summon_date not in the future) sort ahead of those
			// still waiting, and the comparator returns 0 within each group. List.Sort is not
			// stable, so order inside a group may change.
			friends.Sort((x, y) =>
			{
				if (x.summon_date > now)
					return (y.summon_date > now) ? 0 : 1;

				if (y.summon_date > now)
					return -1;

				return 0;
			});

			for (int i = 0, i_max = friends.Count; i < i_max; ++i)
			{
				BMNet.FriendsData friend = friends[i];
				// Rows already built are skipped, which also keeps friends_control.Add below from
				// meeting a duplicate key.
				if (friends_control.ContainsKey(friend.character_sn))
					continue;

				bool is_summon = ((friend.summon_date <= now) ? true : false);
				dfControl item = friends_list.AddPrefab(prefab);
				item.AllowSignalEvents = false;
				for (int j = 0, j_max = item.Controls.Count; j < j_max; ++j)
				{
					dfControl control = item.Controls[j];
					switch (control.name)
					{
						case "Name":
							dfLabel nickname = control as dfLabel;
							nickname.Text = (!string.IsNullOrEmpty(friend.guild_name) ?
											Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(friend.guild_emblem)), "[color #658CFF][", friend.guild_name, "][/color] [color #E5BD80]", friend.character_name, "[/color]") :
											Util.AppendString("[color #E5BD80]", friend.character_name, "[/color]"));
							continue;
						case "Level":
							dfLabel level = control as dfLabel;
							level.Text = string.Format(Util.LocalizedContentsString("LEVEL"), SystemDataMgr.Instance.PlayerMgr.FindByExp(friend.character_exp).Level);
							continue;
						case "Time":
							dfLabel time_label = control as dfLabel;
							if (is_summon)
							{
								time_label.Text = Util.LocalizedNameString("POSSIBLESUMMON");
							}
							else
							{
								time_label.Text = string.Format(Util.LocalizedContentsString("TIMESAFTERPOSSIBLESUMMON"), Util.ConvertTimesAfterString(friend.summon_date - now));
							}
							continue;
						case "Online":
							dfSprite login = control as dfSprite;
							login.SpriteName = (friend.isLogin) ? "Icon_Online" : "Icon_Offline";
							continue;
						case "Summon":
							// Registered before the Click below, because SelectFriend looks the
							// button up in friends_control.
							friends_control.Add(friend.character_sn, control);
							dfButton summon = control as dfButton;
							summon.Text = (is_summon) ? (Util.LocalizedNameString("SUMMONFRIENDS")) : (Util.LocalizedNameString("CANNOTSUMMON"));
							summon.PressedSprite = summon.HoverSprite = summon.FocusSprite = summon.BackgroundSprite = "Button_Button_Green";
							summon.IsInteractive = is_summon;
							summon.IsEnabled = is_summon;

							ButtonDataBinding summon_dbinding = control.GetComponent<ButtonDataBinding>();
							summon_dbinding.data = friend;
							summon_dbinding.click_binding = SelectFriend;
							// Clicking through the binding set just above selects summonable
							// friends while fewer than two are chosen. Because summonable friends
							// sort first, the first two in the list get picked.
							if (is_summon && (summon_friends.Count < 2))
							{
								summon_dbinding.Click();
							}
							continue;
						case "Info":
							ButtonDataBinding info_dbinding = control.GetComponent<ButtonDataBinding>();
							info_dbinding.data = friend;
							info_dbinding.click_binding = ViewFriend;
							continue;
					}
				}
			}
			prefab = null;

			// Closing from here returns to the target list rather than leaving the section.
			CampMgr.Instance.SetCloseAction(HideFriendsList);
		}
		private void ViewFriend<T>(T data)
		{
			BMNet.FriendsData friend = data as BMNet.FriendsData;
			WebController.Instance.GetFriendsInfo(friend.character_sn, OnViewFriend);
		}
		
		private void OnViewFriend<T>(T data)
		{
			BMNet.Res_GetOtherCharacterData response = data as BMNet.Res_GetOtherCharacterData;
			UserInformation.Instance.Init(response.character_data, null);
		}
		
		/// <summary>
		/// Toggles a friend in or out of summon_friends and restyles that friend's button red or
		/// green. A third pick is ignored while two are chosen, but the counter still refreshes.
		/// </summary>
		private void SelectFriend<T>(T data)
		{
			BMNet.FriendsData friend = data as BMNet.FriendsData;
			if (!summon_friends.Contains(friend.character_sn))
			{
				if (summon_friends.Count < 2)
				{
					summon_friends.Add(friend.character_sn);
					dfButton select = friends_control[friend.character_sn] as dfButton;
					select.Text = (Util.LocalizedNameString("SUMMONCANCEL"));
					select.PressedSprite = select.HoverSprite = select.FocusSprite = select.BackgroundSprite = "Button_Button_Red";
				}
			}
			else
			{
				summon_friends.Remove(friend.character_sn);
				dfButton select = friends_control[friend.character_sn] as dfButton;
				select.Text = (Util.LocalizedNameString("SUMMONFRIENDS"));
				select.PressedSprite = select.HoverSprite = select.FocusSprite = select.BackgroundSprite = "Button_Button_Green";
			}

			// The counter shows the current count against the cap of 2, for example 1 of 2.
			summon_count.Text = string.Format(Util.LocalizedContentsString("SUMMONFRIENDS"), summon_friends.Count, 2);
		}

		/// <summary>
		/// 채굴장 약탈
		/// </summary>
		public void SearchMine()
		{
			MineTaskViewer mine_pos = UnityEngine.Object.FindObjectOfType<MineTaskViewer>();
			// When the player's own mine still has shield time, a two-button popup warns before
			// searching. The shortage toasts appear but the popup still opens; SearchTarget
			// re-checks costs and stops if either is short.
			if (mine_pos.Task.shield_remain_sec > 0)
			{
				SDataExpedition data = SystemDataMgr.Instance.ExpeditionMgr.Find(mine_pos.Task.expedition_index, mine_pos.Task.expedition_level);
				if (Player.Instance.Gold < data.PlunderGold)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
				}
				if (Player.Instance.Bone < data.PlunderBone)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
				}

				Popup warning = PopupMgr.AddPopup(PopupType.TWO, OnSearchMine);
				SDataLocalize warning_txt = SystemDataMgr.Instance.LocalizeMgr.Find("MINESHIELDWARNING");
				warning.SetData(new string[] { warning_txt.Name, warning_txt.Contents });
			}
			else
			{
				SearchTarget(BMNet.ExpeditionType.MINE);
			}
		}
		/// <summary>
		/// Only a confirmed popup plays the shield-cancel effect and proceeds to the search.
		/// </summary>
		private void OnSearchMine(bool is_ok)
		{
			if (is_ok)
			{
				Util.PlayParticle("Particle/UI/UI_CancelShield_01");
				SearchTarget(BMNet.ExpeditionType.MINE);
			}
		}
		
		/// <summary>
		/// 거석 무덤 약탈
		/// </summary>
		public void SearchCatacomb()
		{
			CatacombTaskViewer catacomb_pos = UnityEngine.Object.FindObjectOfType<CatacombTaskViewer>();
			if (catacomb_pos.Task.shield_remain_sec > 0)
			{
				SDataExpedition data = SystemDataMgr.Instance.ExpeditionMgr.Find(catacomb_pos.Task.expedition_index, catacomb_pos.Task.expedition_level);
				if (Player.Instance.Gold < data.PlunderGold)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
				}
				if (Player.Instance.Bone < data.PlunderBone)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
				}


				Popup warning = PopupMgr.AddPopup(PopupType.TWO, OnSearchCatacomb);
				SDataLocalize warning_txt = SystemDataMgr.Instance.LocalizeMgr.Find("CATACOMBSHIELDWARNING");
				warning.SetData(new string[] { warning_txt.Name, warning_txt.Contents });
			}
			else
			{
				SearchTarget(BMNet.ExpeditionType.CATACOMB);
			}
		}
		private void OnSearchCatacomb(bool is_ok)
		{
			if (is_ok)
			{
				Util.PlayParticle("Particle/UI/UI_CancelShield_01");
				SearchTarget(BMNet.ExpeditionType.CATACOMB);
			}
		}
		
		/// <summary>
		/// 정련장 약탈
		/// </summary>
		public void SearchRefinery()
		{
			RefineryTaskViewer refinery_pos = UnityEngine.Object.FindObjectOfType<RefineryTaskViewer>();
			if (refinery_pos.Task.shield_remain_sec > 0)
			{
				SDataExpedition data = SystemDataMgr.Instance.ExpeditionMgr.Find(refinery_pos.Task.expedition_index, refinery_pos.Task.expedition_level);
				if (Player.Instance.Gold < data.PlunderGold)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
				}
				if (Player.Instance.Bone < data.PlunderBone)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
				}

				Popup warning = PopupMgr.AddPopup(PopupType.TWO, OnSearcRefinery);
				SDataLocalize warning_txt = SystemDataMgr.Instance.LocalizeMgr.Find("REFINERYSHIELDWARNING");
				warning.SetData(new string[] { warning_txt.Name, warning_txt.Contents });
			}
			else
			{
				// Outside the tutorial, a full inventory blocks refinery searches, since that
				// plunder's reward is an item added in OnGetReward.
				if (!CampMgr.Instance.IsTutorial)
				{
					if (Player.Instance.InvenMgr.IsMax)
					{
						CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
						return;
					}
				}
				SearchTarget(BMNet.ExpeditionType.REFINERY);
			}
		}
		private void OnSearcRefinery(bool is_ok)
		{
			if (is_ok)
			{
				// The inventory check is repeated here because the popup path skips the check in
				// SearchRefinery.
				if (!CampMgr.Instance.IsTutorial)
				{
					if (Player.Instance.InvenMgr.IsMax)
					{
						CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
						return;
					}
				}

				Util.PlayParticle("Particle/UI/UI_CancelShield_01");
				SearchTarget(BMNet.ExpeditionType.REFINERY);
			}
		}

		/// <summary>
		/// 정련장 재검색
		/// </summary>
		public void Research()
		{
			// Re-searches with the expedition that SearchTarget stored, so it is only valid while
			// the target list is open. Bone is checked before gold, and unlike SearchTarget a
			// shortage does not skip the tutorial.
			SDataExpedition data = SystemDataMgr.Instance.ExpeditionMgr.Find(expedition.expedition_index, expedition.expedition_level);
			if (data.PlunderBone > Player.Instance.Bone)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
				return;
			}

			if (data.PlunderGold > Player.Instance.Gold)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
			}
			else
			{
				WebController.Instance.FindPlunderTarget(expedition.expedition_index, OnSearchTarget);
			}
		}

		private void SearchTarget(BMNet.ExpeditionType type)
		{
			// Stores the player's own expedition of this type; OnSearchTarget and Research read it
			// back for the re-search price and index.
			expedition = CampMgr.Instance.tasksMgr.GetExpedition(type);
			SDataExpedition data = SystemDataMgr.Instance.ExpeditionMgr.Find(expedition.expedition_index, expedition.expedition_level);
			if (data.PlunderBone > Player.Instance.Bone)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
				// A cost shortage during the tutorial ends the tutorial as well as showing the
				// toast.
				if (CampMgr.Instance.IsTutorial)
				{
					CampMgr.Instance.SkipTutorial();
				}
				return;
			}

			if (data.PlunderGold > Player.Instance.Gold)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
				if (CampMgr.Instance.IsTutorial)
				{
					CampMgr.Instance.SkipTutorial();
				}
				return;
			}

			WebController.Instance.FindPlunderTarget(expedition.expedition_index, OnSearchTarget);
		}

		/// <summary>
		/// 보상받기 중복 호출 방지
		/// </summary>
		private void DisableGet(dfControl control, dfMouseEventArgs args)
		{
			control.IsEnabled = false;
		}

		/// <summary>
		/// Disables the matching slot's Get control before anything else to block repeat presses,
		/// then requests the reward only if the countdown has reached zero.
		/// </summary>
		private void GetReward<T>(T data)
		{
			BMNet.ExpeditionInfo expedition = data as BMNet.ExpeditionInfo;
			SDataExpedition expedition_data = SystemDataMgr.Instance.ExpeditionMgr.Find(expedition.expedition_index, expedition.expedition_level);
			switch (expedition_data.Type)
			{
				case BMNet.ExpeditionType.MINE:
					Transform mine_transform = mine.transform.Find("Get");
					dfControl mine_confirm = mine_transform.GetComponent<dfControl>();
					mine_confirm.IsEnabled = false;
					break;
				
				case BMNet.ExpeditionType.CATACOMB:
					Transform catacomb_transform = catacomb.transform.Find("Get");
					dfControl catacomb_confirm = catacomb_transform.GetComponent<dfControl>();
					catacomb_confirm.IsEnabled = false;
					break;
				
				case BMNet.ExpeditionType.REFINERY:
					Transform refinery_transform = refinery.transform.Find("Get");
					dfControl refinery_confirm = refinery_transform.GetComponent<dfControl>();
					refinery_confirm.IsEnabled = false;
					break;
			}

			if (expedition.remain_sec <= 0)
			{
				WebController.Instance.GetPlunderReward(expedition, OnGetReward);
			}
		}
		private void OnGetReward<T>(T data)
		{
			// remain_count is taken as the player's new gold or bone total; IncreaseGold and
			// IncreaseBone receive the old total and the new one before the player value is
			// overwritten.
			BMNet.Res_PlunderAttackerEnd res = data as BMNet.Res_PlunderAttackerEnd;
			SDataExpedition expedition = SystemDataMgr.Instance.ExpeditionMgr.Find(res.expedition_index, res.expedition_level);
			
			switch (expedition.Type)
			{
				case BMNet.ExpeditionType.MINE:
					CampMgr.Instance.IncreaseGold(Player.Instance.Gold, res.remain_count);
					Player.Instance.Gold = res.remain_count;
					SetPlunder(mine, null, null);
					break;
				
				case BMNet.ExpeditionType.CATACOMB:
					CampMgr.Instance.IncreaseBone(Player.Instance.Bone, res.remain_count);
					Player.Instance.Bone = res.remain_count;
					SetPlunder(catacomb, null, null);
					break;
				
				case BMNet.ExpeditionType.REFINERY:
					// Refinery rewards are items: each is added to the inventory and shown in the
					// reward confirm dialog instead of changing a currency.
					Player.Instance.InvenMgr.AddItem(res.get_item, true);
					reward_confirm.Init(res.get_item, null);
					SetPlunder(refinery, null, null);
					break;
			}

			// Clears the slot's plunder flag, matching the empty panel set just above.
			CampMgr.Instance.SetPlunderState(expedition.Type, false);
		}
		
		private void OnSearchTarget<T>(T data)
		{
			// Old rows are removed first, so a Research call replaces the list instead of
			// appending to it.
			Util.AllRemoveChildControl(target_list);
			
			panel.IsVisible = false;
			targets.IsVisible = true;
			
			BMNet.Res_GetPlunderTarget res = data as BMNet.Res_GetPlunderTarget;
			GameObject item_prefab = ResourcesMgr.LoadResource("UI/Camp/PlunderTarget") as GameObject;
			
			for (int i = 0, i_max = res.target_list.Count; i < i_max; ++i)
			{
				BMNet.PlunderTarget target = res.target_list[i];
				dfControl item = target_list.AddPrefab(item_prefab);
				item.AllowSignalEvents = false;
				
				for (int j = 0, j_max = item.Controls.Count; j < j_max; ++j)
				{
					dfControl control = item.Controls[j];
					switch (control.name)
					{
						case "Name":
							dfLabel name = control as dfLabel;
							name.Text = target.character_name;
							continue;
						case "Level":
							dfLabel level = control as dfLabel;
							
							level.Text = string.Format(Util.LocalizedContentsString("LEVEL"), SystemDataMgr.Instance.PlayerMgr.FindByExp(target.character_exp).Level);
							continue;
						case "Online":
							dfSprite login = control as dfSprite;
							login.SpriteName = (target.isLogin) ? "Icon_Online" : "Icon_Offline";
							continue;
						case "Expedition":
							dfLabel exp = control as dfLabel;
							// The localisation key is the target's expedition index with "_1"
							// appended, formatted with the expedition level.
							exp.Text = string.Format(Util.LocalizedNameString(Util.AppendString(target.expedition_index, "_1")), target.expedition_level);
							continue;
						case "Reward":
							SDataExpedition target_exp = SystemDataMgr.Instance.ExpeditionMgr.Find(target.expedition_index, target.expedition_level);
							string icon_txt = string.Empty;
							if (target_exp.RewardType != BMNet.RewardType.EXP)
							{
								icon_txt = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", target_exp.RewardType)), ' ');
							}
							
							dfLabel reward = control as dfLabel;
							// Shows the target's current product against the expedition's full
							// reward amount, both in number form.
							reward.Text = Util.AppendString(icon_txt, Util.ConvertNumberForm(target.total_product), " / ", Util.ConvertNumberForm(target_exp.RewardAmount));
							continue;
						case "Start":
							ButtonDataBinding dbinding = control.GetComponent<ButtonDataBinding>();
							dbinding.data = target;
							// Start passes this target on to ViewFriendsList, which stores it for
							// CreatePlunder.
							dbinding.click_binding = ViewFriendsList;
							continue;
					}
				}
			}

			// The re-search price uses the player's own expedition stored by SearchTarget, not the
			// target's.
			SDataExpedition research_exp = SystemDataMgr.Instance.ExpeditionMgr.Find(expedition.expedition_index, expedition.expedition_level);
			research_price.Text = SetPrice(research_exp.PlunderGold, research_exp.PlunderBone);

			if (CampMgr.Instance.IsTutorial)
			{
				CampMgr.Instance.PlayTutorialParagraph();
			}

			// From here, closing goes through CloseTarget back to the main panel.
			CampMgr.Instance.SetCloseAction(CloseTarget);
		}
		
		private void ViewFriendsList<T>(T data)
		{
			target_plunder = data as BMNet.PlunderTarget;
			friends.IsVisible = true;
			targets.IsVisible = false;
			
			// The friend list is requested from the server only when none is loaded; the callback
			// then builds rows from Player.Instance.Friends.
			if (Player.Instance.Friends != null)
			{
				SetFriends();
			}
			else
			{
				WebController.Instance.GetMyFriends(OnViewFriendsList);
			}
		}
		
		private void OnViewFriendsList<T>(T data)
		{
			SetFriends();
		}

		/// <summary>
		/// Goes back to the target list and drops the selection and rows, so the next opening
		/// rebuilds them from scratch.
		/// </summary>
		private void HideFriendsList()
		{
			friends.IsVisible = false;
			targets.IsVisible = true;

			friends_control.Clear();
			summon_friends.Clear();
			Util.AllRemoveChildControl(friends_list);
			CampMgr.Instance.SetCloseAction(CloseTarget);
		}

		public void CreatePlunder()
		{
			// Sends the target chosen in ViewFriendsList together with the selected friends.
			WebController.Instance.CreatePlunder(target_plunder, summon_friends, OnCreatePlunder);
		}

		private void OnCreatePlunder<T>(T data)
		{
			BMNet.Res_PlunderCreate res = data as BMNet.Res_PlunderCreate;
			// The quest is looked up with the expedition index and 1, and the response is stored
			// on GameMgr before the scene switches to the game.
			GameMgr.QuestData = SystemDataMgr.Instance.QuestMgr.Find(res.expedition_index, 1);
			GameMgr.response = res;
			CampMgr.Instance.GoToGame();
		}

		/// <summary>
		/// Leaves the search flow entirely: both lists, the selection and the stored expedition are
		/// cleared before the main panel returns.
		/// </summary>
		public void CloseTarget()
		{
			Util.AllRemoveChildControl(friends_list);
			Util.AllRemoveChildControl(target_list);
			summon_friends.Clear();
			friends_control.Clear();
			expedition = null;

			targets.IsVisible = false;
			panel.IsVisible = true;
		}

		public void ViewMessage()
		{
			panel.IsVisible = false;
			message.IsVisible = true;

			// One message per line of the localised list. Checkbox i is checked only when i equals
			// cur_msg, and boxes with no matching line are hidden; 3 lines and 5 boxes hide boxes
			// 3 and 4.
			string[] contents = Util.LocalizedContentsString("PLUNDERMESSAGELIST").Split('\n');
			for (int i = 0, i_max = msg_list.Controls.Count; i < i_max; ++i)
			{
				dfCheckbox check = msg_list.Controls[i] as dfCheckbox;
				if (i == cur_msg)
				{
					check.IsChecked = true;
				}
				else
				{
					check.IsChecked = false;
				}

				if (contents.Length > i)
				{
					check.IsVisible = true;
					check.Label.Text = contents[i];
				}
				else
				{
					check.IsVisible = false;
				}
			}
			CampMgr.Instance.SetCloseAction(CloseMessage);
		}

		public void SetMessage()
		{
			int i_max = msg_list.Controls.Count;
			// cur_msg doubles as the loop counter and stops at the first checked box, so the third
			// box checked gives 2. If no box is checked, it ends equal to the box count.
			for (cur_msg = 0; cur_msg < i_max; ++cur_msg)
			{
				dfCheckbox check = msg_list.Controls[cur_msg] as dfCheckbox;
				if (check.IsChecked)
				{
					break;
				}
			}

			WebController.Instance.SetPlunderMessage(cur_msg, OnSetMessage);
		}
		private void OnSetMessage<T>(T data)
		{
			// The label changes only after the server confirms the new message.
			msg.Text = Util.GetPlunderMessage(cur_msg);
			CloseMessage();
		}

		public void CloseMessage()
		{
			panel.IsVisible = true;
			message.IsVisible = false;
		}

		public void NextPreset()
		{
			// Cycles forward through -1, 0 and on up to PresetCount - 1, then wraps to -1; with 3
			// presets: -1 → 0 → 1 → 2 → -1.
			if (select_slot < Player.Instance.InvenMgr.PresetCount - 1)
			{
				++select_slot;
			}
			else
			{
				select_slot = -1;
			}

			SetPreset();
		}
		
		public void PreviousPreset()
		{
			// Cycles backward: -1 wraps to the last preset, and 0 steps down to -1.
			if (select_slot == -1)
			{
				select_slot = Player.Instance.InvenMgr.PresetCount - 1;
			}
			else
			{
				--select_slot;
			}

			SetPreset();
		}
		
		public void SetPreset()
		{
			// Writes the slot into the inventory manager and then reads ItemPreset back; a null
			// result shows the default preset name.
			Player.Instance.InvenMgr.preset = select_slot;
			ItemSet current = Player.Instance.InvenMgr.ItemPreset;
			if (current == null)
			{
				presetName.Text = Util.LocalizedNameString("DEFAULTPRESET");
			}
			else
			{
				presetName.Text = current.GetName();
			}
		}

		public void ViewBarracks()
		{
			CampMgr.Instance.ViewBarracks();
		}
		
		protected override void Clear()
		{
			// Leaving the section drops any preset choice made here.
			Player.Instance.InvenMgr.preset = -1;
			
			// Textures are detached from the sprites before their resources are unloaded.
			mine_back.Texture = null;
			catacomb_back.Texture = null;
			refinery_back.Texture = null;
			ResourcesMgr.UnLoadResource("UI/Plunder/Background_Catacomb_For_Plunder");
			ResourcesMgr.UnLoadResource("UI/Plunder/Background_Mine_For_Plunder");
			ResourcesMgr.UnLoadResource("UI/Plunder/Background_Refinery_For_Plunder");

			// Stops the per-slot countdown coroutines started in OnGetPlunder.
			StopAllCoroutines();
			
			Util.AllRemoveChildControl(friends_list);
			Util.AllRemoveChildControl(target_list);
			summon_friends.Clear();
			friends_control.Clear();
			expedition = null;
			targets.IsVisible = false;
			message.IsVisible = false;
			
			reward_confirm.Close();

			base.Clear();
		}


		public void ResetSummon()
		{
			// The popup shows the reset price in gems, taken from the item data's BuyPrice.
			SDataItem prop = SystemDataMgr.Instance.ItemMgr.Find(96007, false);
			SDataLocalize stamina_warning = SystemDataMgr.Instance.LocalizeMgr.Find("INITIALIZESUMMONPOPUP");
			string[] second_parameter = new string[] { stamina_warning.Name, stamina_warning.Contents, Util.AppendString(Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(prop.BuyPrice)) };
			
			Popup warning = PopupMgr.AddPopup(PopupType.TWO, OnConfirmResetSummon);
			warning.SetData(second_parameter);
		}

		private void OnConfirmResetSummon(bool is_ok)
		{
			if (is_ok)
			{
				WebController.Instance.ResetSummonLimit(OnResetSummon);
			}
		}

		/// <summary>
		/// Rows and selection are cleared first because SetFriends skips friends already in
		/// friends_control; the list is then rebuilt with fresh summon availability.
		/// </summary>
		private void OnResetSummon<T>(T data)
		{
			Util.AllRemoveChildControl(friends_list);
			friends_control.Clear();
			summon_friends.Clear();
			SetFriends();
		}
	}
}
