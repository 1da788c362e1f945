/*
 * Runs the arena room chat: it reads typed messages, sends them to every player through a Photon
 * RPC, and appends received messages as labels in a scroll list capped at 50 entries. Textbox
 * events swap the localized placeholder in and out as focus changes, and submit sends the filtered
 * text. While the chat panel is closed, each received message also appears on a preview label that
 * Update hides after three seconds. Re-enabling the component after a disable resets the list via
 * OpenChatting.
 */
using UnityEngine;

namespace Ire
{
	public class ArenaRoomChatViewer : Photon.MonoBehaviour
	{
		public dfPanel				panelChat;
		public dfTextbox			textboxChat;
		public dfScrollPanel		scrollListChat;
		public dfLabel				labelPreviewChat;

		public float				fontSize			= 35f;
		private float				deltaTime;
		/// <summary>
		/// Set by OnDisable so that only a re-enable, not the first enable, triggers OpenChatting.
		/// </summary>
		private bool				bDisabled;

		private void				Awake()
		{
			// These handlers are removed again in OnDestroy, so the textbox holds no references to
			// a destroyed viewer.
			textboxChat.EnterFocus				+= OnEnterFocusChat;
			textboxChat.LeaveFocus				+= OnLeaveFocusChat;
			textboxChat.TextCancelled			+= OnCancelledChat;
			textboxChat.TextSubmitted			+= OnSubmitChat;

			textboxChat.Text					= Util.LocalizedContentsString("INPUTCHATMESSAGE");
		}

		protected void				OnDestroy()
		{
			textboxChat.EnterFocus				-= OnEnterFocusChat;
			textboxChat.LeaveFocus				-= OnLeaveFocusChat;
			textboxChat.TextCancelled			-= OnCancelledChat;
			textboxChat.TextSubmitted			-= OnSubmitChat;
		}

		private void				OnEnable()
		{
			if(bDisabled == true)
			{
				OpenChatting();
				bDisabled = false;
			}
		}

		private void				OnDisable()
		{
			bDisabled = true;
		}

		private void				Update()
		{
			UpdatePreviewChat();
		}

		/// <summary>
		/// While the panel is open, the preview is hidden and the timer stays at zero. While it is
		/// closed, a visible preview counts up and is hidden once three seconds have passed since
		/// the last message reset the timer.
		/// </summary>
		private void				UpdatePreviewChat()
		{
			if(panelChat.IsVisible == true)
			{
				deltaTime							= 0.0f;
				if(labelPreviewChat != null)
				{
					labelPreviewChat.IsVisible		= false;
				}
				return;
			}

			if(labelPreviewChat != null && labelPreviewChat.IsVisible == false)
			{
				return;
			}

			deltaTime += Time.deltaTime;

			if(deltaTime >= 3.0f)
			{
				deltaTime							= 0.0f;
				if(labelPreviewChat != null)
				{
					labelPreviewChat.IsVisible		= false;
				}
			}
		}

		public void					ToggleChatting()
		{
			// Flips the panel and clears the textbox, so the placeholder is not left as input when
			// the panel opens.
			panelChat.IsVisible					= (!panelChat.IsVisible ? true : false);
			textboxChat.Text					= string.Empty;

			scrollListChat.ScrollToBottom();
		}

		public void					OpenChatting()
		{
			RemoveAllText();
			textboxChat.Text					= Util.LocalizedContentsString("INPUTCHATMESSAGE");
			scrollListChat.ScrollToBottom();
		}

		public void					CloseChatting()
		{
			RemoveAllText();
			textboxChat.Text					= Util.LocalizedContentsString("INPUTCHATMESSAGE");

			scrollListChat.ScrollToBottom();
		}

		private void				OnCancelledChat(dfControl control, string text)
		{
			textboxChat.Text					= Util.LocalizedContentsString("INPUTCHATMESSAGE");
		}

		private void				OnEnterFocusChat(dfControl control, dfFocusEventArgs args)
		{
			textboxChat.Text					= string.Empty;
		}

		private void				OnLeaveFocusChat(dfControl control, dfFocusEventArgs args)
		{
			textboxChat.Text					= Util.LocalizedContentsString("INPUTCHATMESSAGE");
		}

		private void				OnSubmitChat(dfControl control, string text)
		{
			if(string.IsNullOrEmpty(text))
				return;

			text								= Util.ReplaceBadWords(text);
			ChatSendMessage(text);

			scrollListChat.ScrollToBottom();
			textboxChat.Text					= string.Empty;
		}

		private void				RemoveOldestText()
		{
			// Runs before each add, so with 50 labels present the oldest is removed first and the
			// list never grows past 50.
			if(scrollListChat.Controls.Count >= 50)
			{
				var item						= scrollListChat.Controls[0];
				scrollListChat.RemoveControl(item);
				DestroyImmediate(item.gameObject);
			}
		}

		private void				RemoveAllText()
		{
			Util.AllRemoveChildControl(scrollListChat);

			// Refills with three blank labels. AddMessage with an empty sender yields empty text.
			for(int i = 0; i < 3; ++i)
			{
				AddMessage(string.Empty, string.Empty);
			}
		}

		private void				CheckChatGlobal()
		{
			if(panelChat.IsVisible == true && ChatUI.Instance.chat.IsVisible == true)
			{
				panelChat.IsVisible					= false;
			}
		}

		/// <summary>
		/// Sends a separate targeted RPC to each Photon player in the list. The sender name is the
		/// local player name, or the ToString of the target player when that name is empty.
		/// </summary>
		private void				ChatSendMessage(string message)
		{
			for(int i = 0; i < ArenaNetworkMgr.Instance.GetPlayerList().Length; ++i)
			{
				PhotonPlayer player			= ArenaNetworkMgr.Instance.GetPlayerList()[i] as PhotonPlayer;
				if(player != null)
				{
					string senderName		= !string.IsNullOrEmpty(ArenaNetworkMgr.Instance.GetPlayerName()) ? ArenaNetworkMgr.Instance.GetPlayerName() : player.ToString();
					this.photonView.RPC("RPC_OnChatMessage", player, senderName, message);
				}
			}
		}

		private void				AddMessage(string senderName, string message)
		{
			RemoveOldestText();

			var label						= scrollListChat.AddControl<dfLabel>();

			label.AllowSignalEvents			= false;
			// Scales the label to the configured size relative to the textbox font, e.g. 35 over a
			// 70-point font gives a scale of 0.5.
			label.TextScale					= fontSize / textboxChat.Font.FontSize;
			label.ProcessMarkup				= true;
			label.WordWrap					= true;
			// Fills the scroll panel's width minus its horizontal padding. With word wrap and auto
			// height, long messages grow downward.
			label.Width						= scrollListChat.Width - scrollListChat.ScrollPadding.horizontal;
			label.AutoHeight				= true;
			label.Text						= !string.IsNullOrEmpty(senderName) ? string.Format("{0}: {1}", senderName, message) : string.Empty;
			label.Color						= Color.white;

			scrollListChat.ScrollToBottom();

			dfGUIManager.RefreshAll();
		}

		[PunRPC]
		private void				RPC_OnChatMessage(string senderName, string message)
		{
			AddMessage(senderName, message);
			if(labelPreviewChat != null)
			{
				labelPreviewChat.IsVisible		= true;
				labelPreviewChat.Text			= string.Format("{0}: {1}", senderName, message);
			}

			// Restarting the timer keeps the preview visible for a full three seconds after each
			// message.
			deltaTime							= 0.0f;
		}
	}
}
