/*
 * Shows a panel of pending guild join requests fetched from the server, with one prefab row per
 * request whose labels and buttons are filled by matching child control names. Show opens the
 * panel and asks for the list, and the response stores both the request list and the server's
 * joinable flag, mirroring the flag into the checkbox. Accept and Delete remove the request from
 * the local list, send the server call, and rebuild every row from what is left without waiting
 * for the reply. Close sends the joinable flag only if the checkbox changed, and hides the panel
 * once that reply arrives.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using BMNet;

namespace Ire
{
	public class AcceptGuildMember : MonoBehaviour
	{
		public dfPanel panel;

		public dfScrollPanel list;

		public dfCheckbox check;

		private List<GuildJoinListData> requests;
		/// <summary>
		/// Holds the joinable value last read from the server, so Close can tell whether the player
		/// changed the checkbox.
		/// </summary>
		private bool joinable = true;

		public void Show ()
		{
			panel.Show ();
			Init();
		}

		private void Init()
		{
			WebController.Instance.GetJoinGuildMember (OnGetJoinGuldMember);
		}

		private void OnGetJoinGuldMember<T>(T data)
		{
			Res_GuildJoinList packet = data as Res_GuildJoinList;

			joinable = packet.invate_able;

			check.IsChecked = joinable;

			requests = packet.character_list;

			SetRequestList();
		}

		/// <summary>
		/// Appends rows without removing existing ones, so callers that rebuild must clear the
		/// scroll panel first, as AcceptPlayer and DeletePlayer do; child controls with any other
		/// name are left as the prefab made them.
		/// </summary>
		private void SetRequestList()
		{
			GameObject prefab = ResourcesMgr.LoadResource("UI/Guild/GuildJoinRequestList") as GameObject;

			if (requests != null && requests.Count > 0)
			{
				for (int i = 0, cnt = requests.Count; i < cnt; ++i)
				{
					var request = requests[i];

					dfControl cont = list.AddPrefab(prefab);

					for (int j = 0, cnt2 = cont.Controls.Count; j < cnt2; ++j)
					{
						dfControl co = cont.Controls [j];

						switch (co.name)
						{
							case "Nickname":
								dfLabel nickname = co as dfLabel;
								nickname.Text = request.character_name;
								break;
							case "Level":
								dfLabel level = co as dfLabel;
								level.Text = request.character_lev.ToString();
								break;
							case "Date":
								dfLabel date = co as dfLabel;
								// reg_date is converted to local time to match DateTime.Now; a
								// request registered two hours ago passes a TimeSpan of about
								// 2:00:00.
								date.Text = Util.ConvertTimesAgoString(DateTime.Now - request.reg_date.ToLocalTime());
								break;
							case "Info":
								ButtonDataBinding info = co.GetComponent<ButtonDataBinding>();
								// Each button carries its own request object, so the shared
								// handlers know which row was pressed.
								info.data = request;
								info.click_binding = ViewPlayer;
								break;
							case "Accept":
								ButtonDataBinding accept = co.GetComponent<ButtonDataBinding>();
								accept.data = request;
								accept.click_binding = AcceptPlayer;
								break;
							case "Delete":
								ButtonDataBinding delt = co.GetComponent<ButtonDataBinding>();
								delt.data = request;
								delt.click_binding = DeletePlayer;
								break;
						}
					}

				}
			}

			prefab = null;
		}

		private void ViewPlayer<T>(T data)
		{
			GuildJoinListData request = data as GuildJoinListData;


			WebController.Instance.GetFriendsInfo(request.character_sn, OnViewPlayer);
		}

		private void OnViewPlayer<T>(T data)
		{
			Res_GetOtherCharacterData packet = data as Res_GetOtherCharacterData;

			UserInformation.Instance.Init(packet.character_data);
		}

		private void AcceptPlayer<T>(T data)
		{
			GuildJoinListData request = data as GuildJoinListData;

			// The request is dropped locally before the server call, so the rebuild below no
			// longer shows it.
			if (requests.Contains(request))
			{
				requests.Remove(request);
			}

			WebController.Instance.AcceptJoinGuildMember (request.character_sn, OnAcceptPlayer);

			Util.AllRemoveChildControl(list);
			SetRequestList();
		}

		private void OnAcceptPlayer<T>(T data)
		{
			// Bumps the cached guild member count once for each accept the server confirms.
			GuildGUI.Instance.Guild.member_count++;
		}

		private void DeletePlayer<T>(T data)
		{
			GuildJoinListData request = data as GuildJoinListData;

			if (requests.Contains(request))
			{
				requests.Remove(request);
			}

			WebController.Instance.RejectJoinGuildMember (request.character_sn, OnDeletePlayer);

			Util.AllRemoveChildControl(list);
			SetRequestList();
		}

		private void OnDeletePlayer<T>(T data)
		{
		}

		private void OnJoinableGuild<T>(T data)
		{
			Clear();
		}

		public void Close ()
		{
			// If the server value was true and the box is now unchecked, JoinableGuild(false) is
			// sent and Clear waits for its reply; otherwise the panel clears at once.
			if (check.IsChecked != joinable)
			{
				WebController.Instance.JoinableGuild(check.IsChecked, OnJoinableGuild);
			}
			else
			{
				Clear();
			}
		}

		/// <summary>
		/// Empties and drops the request list, removes all rows and hides the panel.
		/// </summary>
		private void Clear()
		{
			if(requests != null)
			{
				requests.Clear();
				requests = null;
			}

			Util.AllRemoveChildControl(list);
			panel.Hide();
		}

	}
}
