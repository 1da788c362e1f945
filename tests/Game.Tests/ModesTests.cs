using System.Collections;
using System.Linq;
using Ire;
using Ire.Host;
using Xunit;

namespace Game.Tests
{
	// The other game modes: each created from its camp screen, played in the game scene to its result.
	[Collection("Engine")]
	public class ModesTests : CampJob
	{
		GameServer.Account Account
		{
			get { return server.Handlers.Accounts.Single(); }
		}

		// Attacks until the mode's success or fail popup shows (or the time runs out).
		void Fight(int seconds)
		{
			for (int i = 0; i < seconds * 2 && !screen.ToString().Contains("SUCCESS"); i++)
			{
				person.Run("click Attack1");
				person.Wait(0.5f);
			}
		}

		// The dungeon map's guide of a dungeon (the dungeon bundle loaded as the map loads it).
		IEnumerator OpenDungeonGuide(int index)
		{
			yield return ResourcesMgr.LoadAssetBundle("dungeon.telrenix");
			var rows = ResourcesMgr.GetAssetBundle("dungeon.telrenix", "SystemData_Dungeon") as SystemData_Dungeon;
			SystemDataMgr.Instance.DungeonMgr.Initialize(rows.data);
			CampMgr.Instance.dungeon.dungeonGuide.Init(SystemDataMgr.Instance.DungeonMgr.Find(index), null);
		}

		[Fact]
		public void ADungeonOpenedForGemIsPlayedStageByStageToItsSuccess()
		{
			CampMgr.Instance.StartCoroutine(OpenDungeonGuide(300001));
			person.Wait(1f);
			Do("call DungeonGuide.CreateDungeonByGem");
			Do("click OK");
			person.Wait(4f);
			Assert.Equal(90, Account.Gem);
			Fight(40);
			Assert.Contains("popup DUNGEONSUCCESS", screen.ToString());
			Assert.Equal(1250, Account.Gold);
		}
	}
}
