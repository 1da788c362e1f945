/*
 * Panel for retaking a plundered expedition building. Init looks up the expedition's static data
 * from the viewer's task, asks the server for plunder info, and sets the NPC portrait, a random
 * NPC comment and the equipment preset. The reply fills in the target player and starts a
 * countdown coroutine that closes the camp UI when time runs out. A friends view lets the player
 * pick up to two friends who can be summoned, and Reclaim sends the target and the chosen ids,
 * then enters the game when the server answers. Close resets the preset, clears friend state,
 * unloads resources and stops coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	public class PlunderConfirm : MonoBehaviour
	{
		public dfPanel panel;
		public dfTextureSprite profile;
		public dfTextureSprite hammer;
		public dfLabel npc;
		public dfLabel npcDescription;

		public dfLabel plunderTarget;
		public dfLabel plunderName;
		public dfLabel plunderLevel;
		public dfSprite plunderOnline;
		public dfLabel plunderMessage;

		public dfLabel output;
		public dfLabel reward;
		public dfLabel time;
		public dfProgressBar progress;

		public dfPanel plunder;
		public dfPanel friends;
		public dfScrollPanel friends_list;
		public dfLabel summon_count;

		public dfLabel presetName;

		public dfButton reclaim;

		/// <summary>
		/// Maps a friend's character_sn to that row's Summon control; SelectFriend uses it to
		/// restyle the button, and SetFriends uses it to skip friends that already have a row.
		/// </summary>
		private Dictionary<long, dfControl> friends_control = new Dictionary<long, dfControl>();

		private SDataExpedition expedition;
		/// <summary>
		/// Ids chosen for summoning; SelectFriend and the auto-select in SetFriends keep it at two
		/// or fewer.
		/// </summary>
		private List<long> summon_friends = new List<long>();

		/// <summary>
		/// -1 means the default preset; 0 to PresetCount - 1 select a stored preset.
		/// </summary>
		private int select_slot = -1;
		private ExpeditionTaskViewer viewer;

		private PlunderTarget target;

		public void Init(ExpeditionTaskViewer viewer)
		{
			this.viewer = viewer;

			expedition = SystemDataMgr.Instance.ExpeditionMgr.Find(viewer.Task.expedition_index, viewer.Task.expedition_level);

			// 정보 가져옴.
			WebController.Instance.GetPlunderInfo(viewer.Task, OnGetPlunderInfo);


			profile.Texture = ResourcesMgr.LoadResource("UI/NPC/" + expedition.NPC) as Texture2D;

			// Random.Range(0, 100) gives 0 to 99, so % 3 + 1 is 1 to 3; for example 47 gives 47 %
			// 3 + 1 = 3 and looks up NPC_Comment + "RETAKE3".
			SDataLocalize npcD = SystemDataMgr.Instance.LocalizeMgr.Find(expedition.NPC_Comment + "RETAKE" + (Random.Range(0, 100) % 3 + 1));

			npc.Text = npcD.Name;
			npcDescription.Text = npcD.Contents;

			if (expedition.Type == ExpeditionType.Refinery)
			{
				hammer.IsVisible = true;
				hammer.Texture = ResourcesMgr.LoadResource("UI/NPC/NPC_Weyland_Hammer") as Texture2D;
			}

			friends.IsVisible = false;
			select_slot = -1;

			SetPreset();
		}

		private void OnGetPlunderInfo<T>(T data)
		{
			Res_PlunderTaskInfo packet = data as Res_PlunderTaskInfo;

			target = packet.plunder_data;

			panel.IsVisible = true;
			plunder.IsVisible = true;
			// The bar's range is the full play time and its value is the seconds already elapsed.
			progress.MaxValue = expedition.PlayTime;

			plunderTarget.Text = string.Format(Util.LocalizedNameString(expedition.Index + "_1"), expedition.Grade);
			plunderName.Text = target.character_name;
			plunderLevel.Text = SystemDataMgr.Instance.PlayerMgr.FindByExp(target.character_exp).Level.ToString();
			plunderOnline.SpriteName = target.isLogin == false ? "Icon_Offline" : "Icon_Online";
			plunderMessage.Text = Util.GetPlunderMessage(packet.plunder_massage);


			if (expedition.Type == ExpeditionType.Refinery)
			{
				output.Text = Util.LocalizedNameString("COMPENSATION");
				StartCoroutine(UpdateTime(false));
			}
			else
			{
				output.Text = Util.LocalizedNameString("OUTPUT");
				StartCoroutine(UpdateTime(true));
			}

			// An expedition already retaken leaves the reclaim button disabled and not clickable.
			reclaim.IsEnabled = packet.is_retake == false;
			reclaim.IsInteractive = packet.is_retake == false;
		}

		/// <summary>
		/// With check_reward the label shows the reward earned so far; otherwise only the buff
		/// name, as for Refinery. Types other than the three listed keep an empty prefix.
		/// </summary>
		private IEnumerator UpdateTime(bool check_reward)
		{
			string format = string.Empty;

			switch (expedition.Type)
			{
				case ExpeditionType.Mine:
					format = Util.SpriteMarkup("Icon_" + expedition.RewardType) + ' ';
					break;
				case ExpeditionType.Catacomb:
					format = Util.SpriteMarkup("Icon_" + expedition.RewardType) + ' ';
					break;
				case ExpeditionType.Refinery:
					format = Util.LocalizedNameString(expedition.BuffType.ToString());
					break;
			}
			while (viewer.RemainSec() > 0)
			{
				time.Text = Util.ConvertDetailTimeString(viewer.RemainSec());
				progress.Value = progress.MaxValue - viewer.RemainSec();

				if (check_reward == true)
				{
					// With RewardAmount 1000, MaxValue 3600 and Value 900 the ratio is 0.25, shown
					// as 250.
					reward.Text = format + Util.ConvertNumberForm(Mathf.FloorToInt(expedition.RewardAmount * (progress.Value / progress.MaxValue)));
				}
				else
				{
					reward.Text = format;
				}


				yield return new WaitForSeconds(1);
			}

			// Runs once the countdown ends, and immediately if no time remained when the coroutine
			// began.
			CampMgr.Instance.Close();
		}

		private void SetFriends()
		{
			GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/SummonFriendsList") as GameObject;

			System.DateTime now = System.DateTime.Now;

			List<FriendsData> list = new List<FriendsData>(Player.Instance.Friends);

			// Friends whose summon_date is still in the future sort ahead of those already
			// summonable; List.Sort is unstable, so order within each group is not kept.
			list.Sort((x, y) => {
				if (x.summon_date <= now)
				{
					if (y.summon_date <= now)
						return 0;
					else
						return 1;
				}
				else
				{
					if (y.summon_date <= now)
						return -1;
					else
						return 0;
				}
			});

			for (int i = 0, cnt = list.Count; i < cnt; ++i)
			{
				var data = list[i];

				// A friend that already has a row is skipped, so friends_control must be cleared
				// whenever the list is rebuilt.
				if(friends_control.ContainsKey(data.character_sn))
					continue;

				bool is_summon = data.summon_date <= now ? true : false;
				dfControl cont = friends_list.AddPrefab(prefab);
				cont.AllowSignalEvents = false;

				for (int j = 0, cnt2 = cont.Controls.Count; j < cnt2; ++j)
				{
					dfControl co = cont.Controls [j];

					switch (co.name)
					{
						case "Name":
							dfLabel name = co as dfLabel;
							name.Text = string.IsNullOrEmpty(data.guild_name) ? "[color #E5BD80]" + data.character_name + "[/color]" : Util.SpriteMarkup(Util.GetGuildEmblem(data.guild_emblem)) + "[color #658CFF][" + data.guild_name + "][/color] " + "[color #E5BD80]" + data.character_name + "[/color]";
							break;
						case "Level":
							dfLabel level = co as dfLabel;
							level.Text = string.Format(Util.LocalizedContentsString("LEVEL"), SystemDataMgr.Instance.PlayerMgr.FindByExp(data.character_exp).Level);
							break;
						case "Time":
							dfLabel time = co as dfLabel;
							if (is_summon == false)
								time.Text = string.Format(Util.LocalizedContentsString("TIMESAFTERPOSSIBLESUMMON"), Util.ConvertTimesAfterString(data.summon_date - now));
							else
								time.Text = Util.LocalizedNameString("POSSIBLESUMMON");
							break;
						case "Online":
							dfSprite sprite = co as dfSprite;
							sprite.SpriteName = data.isLogin == false ? "Icon_Offline" : "Icon_Online";
							break;
						case "Summon":
							// Registered before the auto-select below, because SelectFriend looks
							// the button up in this map.
							friends_control.Add(data.character_sn, co);
							dfButton button = co as dfButton;
							button.Text = is_summon == false ? Util.LocalizedNameString("CANNOTSUMMON") : Util.LocalizedNameString("SUMMONFRIENDS");
							button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Green";
							button.IsInteractive = is_summon;
							button.IsEnabled = is_summon;
							ButtonDataBinding binding = co.GetComponent<ButtonDataBinding>();
							binding.data = data;
							binding.click_binding = SelectFriend;

							// Clicking through the binding runs SelectFriend, so the first two
							// summonable friends in sorted order start selected and show the red
							// cancel style.
							if (is_summon && summon_friends.Count < 2)
							{
								binding.Click();
							}
							break;
						case "Info":
							ButtonDataBinding info = co.GetComponent<ButtonDataBinding>();
							info.data = data;
							info.click_binding = ViewFriend;
							break;
					}
				}
			}


			prefab = null;

			// Routes the camp close action to HideFriendsList, so closing returns to the plunder
			// view instead of leaving the panel.
			CampMgr.Instance.SetCloseAction(HideFriendsList);
		}

		private void ViewFriend<T>(T data)
		{
			FriendsData packet = data as FriendsData;

			WebController.Instance.GetFriendsInfo(packet.character_sn, OnViewFriend);
		}

		private void OnViewFriend<T>(T data)
		{
			Res_GetOtherCharacterData packet = data as Res_GetOtherCharacterData;

			UserInformation.Instance.Init(packet.character_data);
		}

		/// <summary>
		/// Toggles one friend: an unselected friend is added and turned red only while fewer than
		/// two are chosen, so a third is ignored; a selected one is removed and turned green again.
		/// </summary>
		private void SelectFriend<T>(T data)
		{
			FriendsData packet = data as FriendsData;

			if (summon_friends.Contains(packet.character_sn) == false)
			{
				if(summon_friends.Count < 2)
				{
					summon_friends.Add(packet.character_sn);

					dfButton button = friends_control [packet.character_sn] as dfButton;
					button.Text = Util.LocalizedNameString("SUMMONCANCEL");
					button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Red";
				}
			}
			else
			{
				summon_friends.Remove(packet.character_sn);

				dfButton button = friends_control [packet.character_sn] as dfButton;
				button.Text = Util.LocalizedNameString("SUMMONFRIENDS");
				button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Green";
			}
		}



		/// <summary>
		/// Acts only while time remains; outside the tutorial, a Refinery retake with a full
		/// inventory shows a toast instead of sending the request.
		/// </summary>
		public void Reclaim()
		{
			if (viewer.RemainSec() > 0)
			{
				if (CampMgr.Instance.IsTutorial == false && expedition.Type == ExpeditionType.Refinery &&
				    Player.Instance.InvenMgr.IsMax == true)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
				}
				else
				{
					WebController.Instance.CreateReclaim(target, summon_friends, OnReclaim);
				}
			}
		}

		private void OnReclaim<T>(T data)
		{
			Res_PlunderCreate packet = data as Res_PlunderCreate;

			// The quest for the expedition at level 1 and the server reply are stored in GameMgr
			// before the section is cleared and the game scene starts.
			GameMgr.QuestData = SystemDataMgr.Instance.QuestMgr.Find(packet.expedition_index, 1);
			GameMgr.response = packet;
			CampMgr.Instance.ClearSection();
			CampMgr.Instance.GoToGame();
		}

		private void OnReward<T>(T data)
		{
			Close();
		}

		public void ResetSummon()
		{
			// The gem price in the popup is item 96007's BuyPrice.
			SDataItem buy = SystemDataMgr.Instance.ItemMgr.Find(96007);
			SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("INITIALIZESUMMONPOPUP");

			string[] args = new string[3] {
				localize.Name,
				localize.Contents,
				Util.SpriteMarkup("Icon_Gem") + Util.ConvertNumberForm(buy.BuyPrice)
			};

			Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmResetSummon);
			popup.SetData(args);
		}

		void OnConfirmResetSummon(bool is_ok)
		{
			if (is_ok)
			{
				WebController.Instance.ResetSummonLimit(OnResetSummon);
			}
		}

		/// <summary>
		/// Both collections are cleared before rebuilding, since SetFriends skips ids still present
		/// in friends_control.
		/// </summary>
		void OnResetSummon<T>(T data)
		{
			Util.AllRemoveChildControl(friends_list);
			friends_control.Clear();
			summon_friends.Clear();

			SetFriends();
		}

		/// <summary>
		/// Steps forward and wraps; with PresetCount 3 the slot goes -1, 0, 1, 2, then back to -1.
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

		public void PreviousPreset()
		{
			// Going back from the default slot wraps to the last preset.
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

		public void SetPreset()
		{
			// The slot is written to the inventory manager first, so ItemPreset reads the chosen
			// preset; null means the default preset.
			Player.Instance.InvenMgr.preset = select_slot;

			ItemSet itemPrest = Player.Instance.InvenMgr.ItemPreset;

			if (itemPrest == null)
			{
				presetName.Text = Util.LocalizedNameString("DEFAULTPRESET");
			}
			else
			{
				presetName.Text = itemPrest.GetName();
			}
		}

		/// <summary>
		/// Resets selections and rows, then builds the list at once if friends are loaded, or
		/// fetches them first.
		/// </summary>
		public void ViewFriendsList()
		{
			plunder.IsVisible = false;
			friends.IsVisible = true;

			summon_friends.Clear();
			friends_control.Clear();
			Util.AllRemoveChildControl(friends_list);

			if (Player.Instance.Friends != null)
			{
				SetFriends();
			}
			else
			{
				WebController.Instance.GetMyFriends(OnViewFriendsList);
			}
		}

		void OnViewFriendsList<T>(T data)
		{
			SetFriends();
		}

		private void HideFriendsList()
		{
			plunder.IsVisible = true;
			friends.IsVisible = false;
		}


		public void Close()
		{
			// Resetting to -1 keeps the chosen preset from carrying over after the panel closes.
			Player.Instance.InvenMgr.preset = -1;
			panel.IsVisible = false;
			plunder.IsVisible = false;
			friends.IsVisible = false;

			summon_friends.Clear();
			friends_control.Clear();
			Util.AllRemoveChildControl(friends_list);

			if (expedition != null)
			{
				switch (expedition.Type)
				{
					case ExpeditionType.Mine:
						ResourcesMgr.UnLoadResource("UI/Plunder/Background_Mine_For_Plunder");
						break;
					case ExpeditionType.Catacomb:
						ResourcesMgr.UnLoadResource("UI/Plunder/Background_Catacomb_For_Plunder");
						break;
					case ExpeditionType.Refinery:
						ResourcesMgr.UnLoadResource("UI/Plunder/Background_Refinery_For_Plunder");
						break;
				}
			}

			if (hammer.IsVisible)
			{
				hammer.IsVisible = false;
				ResourcesMgr.UnLoadResource("UI/NPC/NPC_Weyland_Hammer");
			}

			// The profile texture is unloaded by its name under the NPC path it was loaded from.
			if (profile.Texture != null)
				ResourcesMgr.UnLoadResource("UI/NPC/" + profile.Texture.name);

			expedition = null;

			// Stops UpdateTime so a countdown still running cannot close the camp UI later.
			StopAllCoroutines();
		}
	}
}
