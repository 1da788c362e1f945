using UnityEngine;
using System.Collections.Generic;
using SendBird;

namespace Ire
{
	/// <summary>
	/// 채팅 창 (캠프와 전투 HUD)
	/// 공개 채널과 길드 채널의 대화를 보여주고, 입력한 말을 보고 있는 채널로 보낸다.
	/// </summary>
	public class ChatUI : MonoBehaviour
	{
		// 인스턴스
		private static ChatUI m_Instance = null;
		public static ChatUI Instance { get { return m_Instance; } }

		const int maxLines = 50;

		public dfPanel chat;			// 펼친 채팅 창
		public dfLabel messages;		// 대화 내용
		public dfLabel lastMessage;		// 접힌 상태에서 보이는 마지막 한 줄
		public dfTextbox input;
		public dfLabel channelName;
		public dfLabel connecting;		// 연결 중 표시

		private ChatMgr.ChannelType channel = ChatMgr.ChannelType.Public;
		private List<string> lines = new List<string>();
		private string invite;			// 받은 아레나 초대 ("<아레나 서버>|<방 이름>")

		void Awake()
		{
			m_Instance = this;

			chat.IsVisible = false;
			input.TextSubmitted += OnSubmitted;
		}

		void Start()
		{
			ConnectionState();
			ShowChannel();
		}

		void OnDestroy()
		{
			if (m_Instance == this)
				m_Instance = null;
		}

		public void Open()
		{
			chat.IsVisible = true;
			chat.BringToFront();
		}

		public void CloseChat()
		{
			chat.IsVisible = false;
		}

		public void SelectPublic()
		{
			SelectChannel(ChatMgr.ChannelType.Public);
		}

		public void SelectGuild()
		{
			if (ChatMgr.GetChatChannel(ChatMgr.ChannelType.Guild) == null)
				return;

			SelectChannel(ChatMgr.ChannelType.Guild);
		}

		/// <summary>
		/// 다른 공개 채널로 옮긴다 (채널 변경). 들어가서 지난 대화를 받으면 OnQueryLastMessage 로 다시 채운다.
		/// </summary>
		public void ChangeChannel(string channel_url)
		{
			channel = ChatMgr.ChannelType.Public;
			ChatMgr.EnterOpenChannel(channel_url, true);
		}

		private void SelectChannel(ChatMgr.ChannelType type)
		{
			channel = type;
			ShowChannel();
		}

		// 보고 있는 채널의 지난 대화를 다시 채운다.
		private void ShowChannel()
		{
			lines.Clear();

			ChatChannel chat_channel = ChatMgr.GetChatChannel(channel);
			if (chat_channel != null)
			{
				channelName.Text = chat_channel.ChannelName;

				List<BaseMessage> msgs = chat_channel.Msgs;
				for (int i = 0, count = msgs.Count; i < count; ++i)
				{
					AddLine(msgs[i]);
				}
			}
			else
			{
				channelName.Text = string.Empty;
			}

			Refresh();
		}

		/// <summary>
		/// 새 대화(또는 시스템 메시지, 팁)가 왔다.
		/// </summary>
		public void AddMsg(BaseMessage msg)
		{
			AddLine(msg);
			Refresh();
		}

		// 채널에 들어가 지난 대화를 받았다.
		public void OnQueryLastMessage()
		{
			ShowChannel();
		}

		public void ConnectionState()
		{
			connecting.IsVisible = ChatMgr.IsConnected() == false;
		}

		public void OnLeaveGuild()
		{
			if (channel == ChatMgr.ChannelType.Guild)
			{
				SelectChannel(ChatMgr.ChannelType.Public);
			}
		}

		public void Clear()
		{
			lines.Clear();
			Refresh();

			input.Text = string.Empty;
			chat.IsVisible = false;
		}

		/// <summary>
		/// 입력 창에 말을 적는다
		/// </summary>
		public void SetText(string text)
		{
			input.Text = text;
		}

		/// <summary>
		/// 입력한 말을 보고 있는 채널로 보낸다 (보내기 버튼)
		/// </summary>
		public void Send()
		{
			string text = input.Text.Trim();
			if (string.IsNullOrEmpty(text))
				return;

			ChatChannel chat_channel = ChatMgr.GetChatChannel(channel);
			if (chat_channel == null)
				return;

			chat_channel.SendMessage(text);
			input.Text = string.Empty;
		}

		private void OnSubmitted(dfControl control, string text)
		{
			Send();
		}

		private void AddLine(BaseMessage msg)
		{
			string line = null;

			UserMessage user_msg = msg as UserMessage;
			if (user_msg != null && IsArenaInvite(user_msg))
			{
				// 아레나 초대: 보낸 사람의 레벨과 "<아레나 서버>|<방 이름>"
				line = string.Format(Util.LocalizedContentsString(user_msg.CustomType), user_msg.Message, user_msg.Sender.Nickname);
				invite = user_msg.Data;
			}
			else if (user_msg != null)
			{
				line = Util.AppendString(user_msg.Sender.Nickname, " : ", user_msg.Message);
			}
			else
			{
				SystemMessage system_msg = msg as SystemMessage;
				if (system_msg != null)
					line = system_msg.Message;
			}

			if (line == null)
				return;

			lines.Add(line);
			if (lines.Count > maxLines)
				lines.RemoveAt(0);
		}

		private static bool IsArenaInvite(UserMessage msg)
		{
			return msg.CustomType == "ARENAINVITE" || msg.CustomType == "DEATHMATCHINVITE";
		}

		/// <summary>
		/// 채팅의 마지막 아레나 초대를 받아 그 방에 들어간다 (초대 줄을 누름): 그 아레나 서버로 접속해 로비에 들어가면 방에 들어간다.
		/// </summary>
		public void JoinInvite()
		{
			if (string.IsNullOrEmpty(invite) || CampMgr.Instance == null)
				return;

			int split = invite.LastIndexOf('|');
			ArenaNetworkMgr.Instance.SetServerUrl(invite.Substring(0, split));
			ArenaNetworkMgr.Instance.SetInvitedRoomName(invite.Substring(split + 1));
			invite = null;

			CloseChat();
			CampMgr.Instance.ClickArena();
		}

		private void Refresh()
		{
			messages.Text = string.Join("\n", lines.ToArray());
			lastMessage.Text = lines.Count > 0 ? lines[lines.Count - 1] : string.Empty;
		}
	}
}
