/*
 * Shows the player's mailbox in the camp. Init loads two row prefabs, requests the post list from
 * the web controller and fades the section in. Each list that comes back rebuilds the scroll panel
 * with one row per post, filling its labels and icon and binding its receive button to that post.
 * Claiming one post or all posts goes back through the web controller. The response shows a toast,
 * plays a particle for some reward types, rebuilds the list and opens the reward confirmation when
 * items came back.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 우편함
	/// </summary>
	public class PostBox : Section
	{
		public dfScrollPanel post_list;
		public dfButton all_receive;

		/// <summary>
		/// Holds the single post being claimed, from ReceivePost until OnReceivePost clears it; it
		/// stays null for a claim-all, so no particle plays then.
		/// </summary>
		PostData post = null;

		public RewardConfirm reward_confirm;

		/// <summary>
		/// Handed to GameMgr.QuestData when a salvation response arrives.
		/// </summary>
		SDataQuest cur_quest;

		GameObject post_prefab;
		GameObject corrupt_prefab;

		/// <summary>
		/// Records whether the last list had entries; ReceivePostAll only sends a request while
		/// this is true.
		/// </summary>
		bool have_post = false;

		protected override void Init()
		{
			post_prefab = ResourcesMgr.LoadResource("UI/Camp/PostList") as GameObject;
			corrupt_prefab = ResourcesMgr.LoadResource("UI/Camp/PostForCorrupt") as GameObject;

			WebController.Instance.GetPostList(OnGetPostList);
			// The claim-all button starts disabled, and only SetList enables it, once a non-empty
			// list arrives.
			all_receive.IsEnabled = false;

			CampMgr.Instance.FadeIn(OnEndFadeIn);
		}

		void OnGetPostList<T>(T data)
		{
			// Ignores the reply if the camp has moved to another section before it arrived, so a
			// late response doesn't fill a hidden panel.
			if (CampMgr.Instance.CurSection == this)
			{
				BMNet.Res_PostList res = data as BMNet.Res_PostList;
				SetList(res.post_list);
			}
		}
		void SetList(List<BMNet.PostData> posts)
		{
			// Existing rows are removed first, so each call replaces the list rather than
			// appending to it.
			Util.AllRemoveChildControl(post_list);

			if (posts.Count > 0)
			{
				have_post = true;
				all_receive.IsEnabled = true;

				for (int i = 0, iend = posts.Count; i < iend; i++)
				{
					var post = posts[i];
					GameObject prefab = null;
					// GIFT_REQ_USE posts get the separate corrupt row prefab; every other type
					// uses the standard row.
					switch (post.post_type)
					{
						case (int)PostSendType.GIFT_REQ_USE:
							prefab = corrupt_prefab;
							break;
						default:
							prefab = post_prefab;
							break;
					}

					var post_data = post_list.AddPrefab(prefab);
					post_data.AllowSignalEvents = false;

					// Children of the new row are matched by name; a child whose name isn't
					// handled keeps whatever the prefab gave it.
					for (int j = 0, jend = post_data.Controls.Count; j < jend; j++)
					{
						var child = post_data.Controls[j];
						switch(child.name)
						{
							case "Name":
								{
									var label = child as dfLabel;
									var type = (PostSendType)post.post_type;
									switch( type )
									{
										case PostSendType.DEPOSIT_CI:
										case PostSendType.DEPOSIT_CO:
										case PostSendType.RETURN:
										case PostSendType.LOGIN:
											{
												// The localization key is "Post" plus the enum name,
												// e.g. DEPOSIT_CI gives "PostDEPOSIT_CI", and
												// day_count fills {0}.
												string format = Util.LocalizedContentsString("Post" + type.ToString());
												label.Text = string.Format(format, post.day_count);
											}
											break;
										case PostSendType.RESCUE:
											{
												label.Text = Util.LocalizedContentsString("Post" + type.ToString());
											}
											break;
										case PostSendType.SEND_HANDY:
											{
												string format = Util.LocalizedContentsString("Post" + type.ToString());
												label.Text = string.Format(format, Util.LocalizedNameString((post.quest_index.ToString())));
											}
											break;
										case PostSendType.FINISH_QUEST_FRIEND:
											{
												string format = Util.LocalizedContentsString("Post" + type.ToString());
												label.Text = string.Format(format, post.target_character_name, Util.LocalizedNameString(post.quest_index.ToString()));
											}
											break;
										case PostSendType.FORCEX:
										case PostSendType.FORCED:
											{
												string format = Util.LocalizedContentsString("Post" + type.ToString());
												label.Text = string.Format(format, post.target_character_name);
											}
											break;
										case PostSendType.TAKEN_AWAY_MINEX:
											{
												// For attach types other than these three, the label
												// keeps its prefab text.
												switch((RewardType)post.attach_type)
												{
													case RewardType.MINING:
														label.Text = string.Format(Util.LocalizedContentsString("PostRetakeMineRewardAll"), post.target_character_name);
														break;
													case RewardType.CATACOMB:
														label.Text = string.Format(Util.LocalizedContentsString("PostRetakeCatacombRewardAll"), post.target_character_name);
														break;
													case RewardType.REFINERY:
														label.Text = string.Format(Util.LocalizedContentsString("PostRetakeRefineryRewardAll"), post.target_character_name);
														break;
												}
											}
											break;
										case PostSendType.TAKEN_AWAY_HELPX:
											{
												switch((RewardType)post.attach_type)
												{
													case RewardType.MINING:
														label.Text = string.Format(Util.LocalizedContentsString("PostRetakeMineRewardHalf"), post.target_character_name);
														break;
													case RewardType.CATACOMB:
														label.Text = string.Format(Util.LocalizedContentsString("PostRetakeCatacombRewardHalf"), post.target_character_name);
														break;
													case RewardType.REFINERY:
														label.Text = string.Format(Util.LocalizedContentsString("PostRetakeRefineryRewardHalf"), post.target_character_name);
														break;
												}
											}
											break;
										case PostSendType.PURCHASE_GEM:
										case PostSendType.PURCHASE_KEY:
										case PostSendType.PURCHASE_NEW_RECOVERY:
										case PostSendType.PURCHASE_SINGLE:
										case PostSendType.PURCHASE_SALE:
											{
												string format = Util.LocalizedContentsString("Post" + type.ToString());
												label.Text = format;
											}
											break;
										default:
											// This inner switch handles the types not caught
											// above; its default expects a format with the target
											// name as {0} and the quest name as {1}.
											switch(type)
											{
												case PostSendType.QUEST_REWARD:
													{
														string format = Util.LocalizedContentsString("Post" + type.ToString());
														label.Text = string.Format(format, Util.LocalizedNameString(post.quest_index.ToString()));
													}
													break;
												case PostSendType.APP_EVENT_REWARD_LIMIT1:
												case PostSendType.APP_EVENT_REWARD_LIMIT2:
												case PostSendType.APP_EVENT_REWARD_LIMIT3:
													{
														label.Text = Util.LocalizedContentsString("PostNewUserReward");
													}
													break;
												case PostSendType.DEPOSIT_GROW_I:
												case PostSendType.DEPOSIT_GROW_O:
													{
														string format = Util.LocalizedContentsString("Post" + type.ToString());
														label.Text = string.Format(format, post.day_count);
													}
													break;
												default:
													{
														string format = Util.LocalizedContentsString("Post" + type.ToString());
														label.Text = string.Format(format, post.target_character_name, Util.LocalizedNameString(post.quest_index.ToString()));
													}
													break;
											}
											break;
									}
								}
								break;
							case "ItemName":
								{
									var label = child as dfLabel;
									// Equipment looks up its item data for the localized name and
									// grade color; other reward types use the uppercased enum name
									// as the name key, e.g. MINING stays "MINING".
									if (post.attach_type == (int)RewardType.EQUIPMENT)
									{
										SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(post.attach_item_index);
										label.Text = Util.LocalizedNameString(item.Localize);
										label.Color = Util.GetItemGradeColor(item.Grade);
									}
									else
									{
										label.Text = Util.LocalizedNameString(System.Enum.GetName(typeof(RewardType), post.attach_type).ToUpper());
									}
								}
								break;
							case "Count":
								{
									var label = child as dfLabel;
									label.Text = string.Format(Util.LocalizedContentsString("COUNT"), Util.ConvertNumberForm(post.attach_item_count));
								}
								break;
							case "Time":
								{
									var label = child as dfLabel;
									// A remaining time of 60 seconds or less shows "SOON" instead
									// of a duration.
									if (post.remain_sec > 60)
									{
										label.Text = string.Format(Util.LocalizedContentsString("TimesAfterRemove"), Util.ConvertTimesAfterString(Util.ConvertSecToTimeSpan(post.remain_sec)));
									}
									else
									{
										label.Text = string.Format(Util.LocalizedContentsString("TimesAfterRemove"), "SOON");
									}
								}
								break;
							case "Receive":
								{
									// The binding keeps this post, so a click hands that PostData
									// back to ReceivePost.
									var button = child.GetComponent<ButtonDataBinding>();
									button.data = post;
									button.click_binding = ReceivePost;
								}
								break;
							case "Icon":
								{
									var sprite = child as dfSprite;
									switch ((RewardType)post.attach_type)
									{
										case RewardType.EQUIPMENT:
											{
												SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(post.attach_item_index);
												sprite.SpriteName = Util.AppendString(item.IconName);
											}
											break;
										default:
											// Icons for non-equipment rewards are "Icon_" plus the
											// enum name, e.g. "Icon_MINING".
											sprite.SpriteName = Util.AppendString("Icon_", System.Enum.GetName(typeof(RewardType), post.attach_type));
											break;
									}
								}
								break;
						}
					}
				}
			}
			else
			{
				have_post = false;
			}
		}

		/// <summary>
		/// Claims every post in one request, passing true and no post; it does nothing while the
		/// last list was empty.
		/// </summary>
		public void ReceivePostAll()
		{
			if (have_post)
			{
				WebController.Instance.ReceivePost(true, null, OnReceivePost);
			}
		}

		void ReceivePost<T>(T data)
		{
			// Stores the clicked post so that OnReceivePost can choose a particle from its attach
			// type.
			post = data as PostData;
			WebController.Instance.ReceivePost(false, post, OnReceivePost);
		}
		void OnReceivePost<T>(T data)
		{
			// The reward toast is formatted with an empty argument, so it names no particular
			// reward.
			CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("GETREWARD"), string.Empty));
			var res = data as BMNet.Res_PostAttachReceive;

			if (post != null)
			{
				switch ((RewardType)post.attach_type)
				{
					case RewardType.CATACOMB:
						CampMgr.Instance.PlayBoneParticle();
						break;
					case RewardType.MINING:
						CampMgr.Instance.PlayGoldParticle();
						break;
					case RewardType.PORTAL_RUIN:
						CampMgr.Instance.PlayGemParticle();
						break;
				}
			}
			// The response carries the posts still left, and they are rebuilt the same way as the
			// first list.
			SetList(res.post_list);
			if (res.item_list != null && res.item_list.Count > 0)
			{
				reward_confirm.Init(res.item_list, null);
			}
			// Once no posts remain, the camp's post alert is switched off.
			if (res.post_list.Count == 0)
			{
				CampMgr.Instance.PostAlram(false);
			}
			// Cleared so that a later claim-all response doesn't reuse this post's attach type.
			post = null;
		}

		/// <summary>
		/// Stores the quest and the salvation response in GameMgr before switching to the game, so
		/// the game side can read both.
		/// </summary>
		void OnCreateSalvation<T>(T data)
		{
			var res = data as Res_CreateSalvation;

			GameMgr.QuestData = cur_quest;
			GameMgr.response = res;
			CampMgr.Instance.GoToGame();
		}

		/// <summary>
		/// Opens the user information panel with the other character's data from the response.
		/// </summary>
		void OnViewPlayer<T>(T data)
		{
			var res = data as Res_GetOtherCharacterData;
			var character_data = res.character_data;

			UserInformation.Instance.Init(character_data, null);
		}

		/// <summary>
		/// Removes every row and drops both prefab references before the base cleanup.
		/// </summary>
		protected override void Clear()
		{
			Util.AllRemoveChildControl(post_list);
			post_prefab = null;
			corrupt_prefab = null;

			base.Clear();
		}
	}
}
