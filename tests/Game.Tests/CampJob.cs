using System;
using System.IO;
using Ire.Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// A job's try from the camp: the game server in-process, a new device's character "Hero" created
	// through the start's own screens (signed in to Google Play as googlePlayer, if given), and a person's commands
	// (Commands) whose output is kept.
	public abstract class CampJob : IDisposable
	{
		protected readonly GameServer.Server server = new GameServer.Server();
		protected readonly string folder = Path.Combine(Path.GetTempPath(), "ire-job-" + Guid.NewGuid().ToString("N"));
		protected readonly StringWriter screen = new StringWriter();
		protected readonly Commands person;
		protected readonly string url;

		protected CampJob(string googlePlayer = null)
		{
			GooglePlayConnection.Player = googlePlayer;
			Directory.CreateDirectory(folder);
			server.StateFile = Path.Combine(folder, "server.json");
			url = server.Start(0);
			person = new Commands(screen);
			Scenes.Start(url, folder);
			person.Wait(3f);
			person.Call("CreateCharacterGUI.SetName", "Hero");
			person.Call("CreateCharacterGUI.SelectWeapon", "1");
			person.Call("CreateCharacterGUI.Create");
			person.Wait(5f);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
		}

		public virtual void Dispose()
		{
			server.Stop();
			GooglePlayConnection.Player = null;
			Directory.Delete(folder, true);
		}

		// Runs a person's command line (call, click, look, wait), then a second of frames.
		protected void Do(string line)
		{
			person.Run(line);
			person.Settle();
		}
	}
}
