using System;
using System.IO;
using Ire.Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The start job, through the host's scene building: Init -> Update -> guest login -> CreateCharacter -> Camp.
	[Collection("Engine")]
	public class StartTests : IDisposable
	{
		readonly GameServer.Server server = new GameServer.Server();
		/// <summary>
		/// A fresh folder for each test, so the first start finds no character.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "ire-start-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			server.Stop();
			Directory.Delete(folder, true);
		}

		[Fact]
		public void NewDeviceCreatesACharacterAsAGuestAndReachesTheCampThenComesStraightBack()
		{
			string url = server.Start(0);
			// TextWriter.Null: nothing of the screen is kept here.
			var person = new Commands(TextWriter.Null);

			Scenes.Start(url, folder);
			person.Wait(3f);
			// With no character, the start goes straight to CreateCharacter without stopping at
			// Update.
			Assert.Equal("CreateCharacter", SceneManager.GetActiveScene().name);

			person.Call("CreateCharacterGUI.SetName", "Hero");
			person.Call("CreateCharacterGUI.SelectWeapon", "1");
			person.Call("CreateCharacterGUI.Create");
			person.Wait(5f);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
			var camp = Commands.VisibleTexts();
			Assert.Contains("nickname: Hero", camp);
			Assert.Contains("gold: 1,000", camp);
			Assert.Contains("gem: 100", camp);

			// The same device starts again: its character is found, and "tap to continue" leads to the camp.
			Scenes.Start(url, folder);
			person.Wait(3f);
			// With a character, the start stops at Update until "tap to continue".
			Assert.Equal("Update", SceneManager.GetActiveScene().name);
			person.Call("UpdateGUI.TabToContinue");
			person.Wait(3f);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
			Assert.Contains("nickname: Hero", Commands.VisibleTexts());
		}
	}
}
