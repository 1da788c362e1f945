using System.IO;
using BMNet;
using GameServer;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// Moving an account to another device (DeviceLink in the settings section).
	[Collection("Engine")]
	public class DeviceLinkTests : CampJob
	{
		[Fact]
		public void WithoutGooglePlayTheLinkButtonsStayOnTheFirstStep()
		{
			Do("call CampMgr.ViewOption");
			Do("click Export");
			Do("click Import");
			var texts = Commands.VisibleTexts();
			Assert.Contains("Export (dfButton) [tap]", texts);
			Assert.DoesNotContain("code_input (dfTextbox)", texts);
			Assert.DoesNotContain("LinkDiff (dfButton) [tap]", texts);
		}
	}

	// The server's side: a code asked for on one device links a second device to the same character, kept across restarts.
	public class DeviceLinkServerTests
	{
		[Fact]
		public void ACodeLinksASecondDeviceToTheSameCharacterOnce()
		{
			string state = Path.Combine(Path.GetTempPath(), "ire-link-" + System.Guid.NewGuid().ToString("N") + ".json");
			try
			{
				var server = new Handlers(GameData.Load(), "", state);
				Session first = new Session("first"), second = new Session("second");
				Answer<Res_Login>(server, first, new Req_Login { android_uid = "first" });
				long sn = Answer<Res_CharacterCreate>(server, first, new Req_CharacterCreate { character_name = "Hero", weapon_item_type = 1 }).character_data.character_sn;
				Answer<Res_Login>(server, second, new Req_Login { android_uid = "second" });
				string code = Answer<Res_DeviceCertCode>(server, first, new Req_DeviceCertCode()).code;

				var add = new Req_AddDevice { code = code, android_uid = "second", sns_type = (byte)SnsType.GOOGLE, sns_sn = "g-second" };
				Assert.Equal(0, Answer<Res_AddDevice>(server, second, add).error_code);
				Assert.NotEqual(0, Answer<Res_AddDevice>(server, new Session("third"), new Req_AddDevice { code = code, android_uid = "third" }).error_code);

				server = new Handlers(GameData.Load(), "", state);
				Assert.Equal(sn, Answer<Res_Login>(server, new Session("again"), new Req_Login { android_uid = "second" }).character_sn);
				Assert.Equal(sn, Answer<Res_Login>(server, new Session("google"), new Req_Login { sns_type = (byte)SnsType.GOOGLE, sns_sn = "g-second" }).character_sn);
			}
			finally
			{
				File.Delete(state);
			}
		}

		static T Answer<T>(Handlers server, Session session, object request) where T : ResponseBase
		{
			return server.Answer(session, PurePacket.Create(request)).GetPacket<T>();
		}
	}
}
