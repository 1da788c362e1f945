/*
 * Drives the camp chat window with commands and reads its message lines back from the visible
 * texts. One test checks that each channel keeps its own messages when the channel is switched.
 * Another checks that a second device on the same server sees what the first one said. A third
 * checks that tips and push texts arrive as system lines.
 */
using System.Linq;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// Chat in the camp (ChatUI, ChatMgr over the chat service stand-in).
	[Collection("Engine")]
	public class ChatTests : CampJob
	{
		[Fact]
		public void ASentMessageShowsInItsChannelOnlyAndComesBackWithIt()
		{
			Do("call ChatUI.Open");
			Do("type input \"hello camp\\n\"");
			Assert.Contains("Hero : hello camp", Messages());

			Do("call ChatUI.ChangeChannel KR_2");
			Assert.Contains("channelName: KR_2", Commands.VisibleTexts());
			Assert.DoesNotContain("hello camp", Messages());
			Do("call ChatUI.SetText \"second channel\"");
			Do("call ChatUI.Send");

			Do("call ChatUI.ChangeChannel KR_1");
			Assert.Contains("channelName: KR_1", Commands.VisibleTexts());
			Assert.Contains("Hero : hello camp", Messages());
			Assert.DoesNotContain("second channel", Messages());
		}

		[Fact]
		public void ASecondDeviceShowsWhatTheFirstSaid()
		{
			Do("call ChatUI.Open");
			Do("type input \"hello camp\\n\"");

			SecondDevice("Nova");
			Do("call ChatUI.Open");
			Assert.Contains("Hero : hello camp", Messages());
		}

		// The chat window's lines, as the screen shows them.
		static string Messages()
		{
			// The lines are joined into one string, so Contains and DoesNotContain look for a
			// substring across all the message lines.
			return string.Join("\n", Commands.VisibleTexts().Where(line => line.StartsWith("messages: ")));
		}

		[Fact]
		public void TipsAndPushTextsArriveAsSystemMessages()
		{
			person.Wait(7f);
			Assert.Contains(Commands.VisibleTexts(), line => line.StartsWith("lastMessage: [TIP] "));

			OneSignal.ReceiveNotificationForTest("The world boss is up!");
			Assert.Contains("lastMessage: The world boss is up!", Commands.VisibleTexts());
		}
	}
}
