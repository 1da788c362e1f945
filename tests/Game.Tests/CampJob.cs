using System;
using System.IO;
using Ire.Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// A job's try from the camp: the game server in-process, a new device's character "Hero" created
	// through the start's own screens, and a person's commands (Commands) whose output is kept.
	public abstract class CampJob : IDisposable
	{
		protected readonly GameServer.Server server = new GameServer.Server();
		protected readonly string folder = Path.Combine(Path.GetTempPath(), "ire-job-" + Guid.NewGuid().ToString("N"));
		protected readonly StringWriter screen = new StringWriter();
		protected readonly Commands person;
		protected readonly string url;

		protected CampJob() : this("1")
		{
		}

		// The character made with the create screen's weapon tab (1 the SMG, 2 the pistols, ...), on a device signed in
		// to Google Play as the player named (none: not signed in).
		protected CampJob(string weapon, string googlePlayer = null)
		{
			// The sign-in is static and is read at the device's first start, so it is set before
			// Scenes.Start. Dispose sets it back to null so the next job starts signed out.
			GooglePlayConnection.Player = googlePlayer;
			Directory.CreateDirectory(folder);
			server.StateFile = Path.Combine(folder, "server.json");
			url = server.Start(0);
			person = new Commands(screen);
			// The create screen's calls below need the scene loaded first, hence the wait. The
			// five seconds after Create give the camp time to open.
			Scenes.Start(url, folder);
			person.Wait(3f);
			person.Call("CreateCharacterGUI.SetName", "Hero");
			person.Call("CreateCharacterGUI.SelectWeapon", weapon);
			person.Call("CreateCharacterGUI.Create");
			person.Wait(5f);
			// A job that does not reach the camp fails here, before any test runs.
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
		}

		public virtual void Dispose()
		{
			server.Stop();
			GooglePlayConnection.Player = null;
			// This is recursive, so it also removes the folders SecondDevice made inside this one.
			Directory.Delete(folder, true);
		}

		// A second device: its own data folder, the same server accounts (and the chat's channels beside them); its first
		// start makes the named character.
		protected string SecondDevice(string name)
		{
			string second = Path.Combine(folder, name);
			Directory.CreateDirectory(second);
			// Passing the same state file makes this device share the first one's accounts.
			Scenes.Start(url, second, null, server.StateFile);
			person.Wait(3f);
			person.Call("CreateCharacterGUI.SetName", name);
			person.Call("CreateCharacterGUI.SelectWeapon", "1");
			person.Call("CreateCharacterGUI.Create");
			person.Wait(5f);
			return second;
		}

		// Runs a person's command line (call, click, look, wait), then a second of frames.
		protected void Do(string line)
		{
			person.Run(line);
			person.Settle();
		}
	}
}
