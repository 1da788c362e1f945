using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Ire.Host
{
	/// <summary>
	/// What the game's scenes hold: the host builds each scene's root objects, as Unity loads them
	/// from the scene files. The tests build scenes through this class too.
	/// </summary>
	public static class Scenes
	{
		public const string BundleVersion = "1.0.0";

		/// <summary>
		/// Sets the engine up (scene list, builder, data folders) and loads the first scene. The chat service keeps its
		/// channels beside the game server's accounts (serverState; by default server.json in the persistent folder).
		/// </summary>
		public static void Start(string serverUrl, string persistentFolder, string dataFolder = null, string serverState = null)
		{
			Engine.Reset();
			// A start is a new launch: the game's settings are read again from the data folder (InitGUI), and the friends
			// are the next login's, asked for again.
			GameCore.IsInitialized = false;
			Player.Instance.ClearFriends();
			if (persistentFolder != null)
				Engine.PersistentFolder = persistentFolder;
			if (dataFolder != null)
				Engine.DataFolder = dataFolder;
			serverState = Path.GetFullPath(serverState ?? Path.Combine(Engine.PersistentFolder, "server.json"));
			SendBird.SendBirdClient.ChannelsFile = Path.Combine(Path.GetDirectoryName(serverState), "chat.json");
			ServerUrl = serverUrl + "," + Arena.Servers;
			Engine.SceneNames = Enum.GetValues(typeof(SCENE_ID)).Cast<SCENE_ID>()
				.Where(id => id >= 0).OrderBy(id => (int)id)
				.Select(id => id.ToString().Substring("Scene_".Length))
				.Concat(AdditiveScenes).Concat(Level.Names(Engine.DataFolder)).Concat(Modes.Names(Engine.DataFolder)).ToArray();
			Engine.SceneBuilder = Build;
			Engine.PrefabBuilder = Prefabs.Build;
			Engine.AssetTypeOf = Prefabs.AssetType;
			Engine.PlaceholderBuilder = Control;
			Engine.SceneLoaded -= Wire;
			Engine.SceneLoaded += Wire;
			SceneManager.LoadScene(0);
			Engine.Tick();
		}

		/// <summary>Scenes loaded by name on top of another one.</summary>
		static readonly string[] AdditiveScenes = { "DespairUI", "CollectBooksUI" };

		/// <summary>The game server the client is pointed at, then the arena servers (WebController.SetServer), from settings.</summary>
		public static string ServerUrl;

		static void Build(string scene)
		{
			switch (scene)
			{
			case "Init":
				var core = Root<GameCore>("GameCore");
				core.bundleversion = BundleVersion;
				var sceneMgr = Root<SceneMgr>("SceneMgr");
				sceneMgr.all_scenes.AddRange(Enum.GetNames(typeof(SCENE_ID)).Where(n => n != "Scene_None"));
				var web = Root<WebController>("WebController");
				Root<ServerSetting>("ServerSetting").web = web;
				Root<InitGUI>("InitGUI");
				break;
			case "Update":
				Root<UpdateGUI>("UpdateGUI");
				break;
			case "CreateCharacter":
				Root<CreateCharacterGUI>("CreateCharacterGUI");
				break;
			case "Loading":
				Root<LoadingGUI>("LoadingGUI");
				break;
			case "Camp":
				// The lobby and preview figures are characters (MoveController): the camp holds the game manager
				// they read, the viewer one that runs no quest.
				Root<CharacterViewerMgr>("CharacterViewerMgr");
				Root<CampMgr>("CampMgr");
				BarracksScene.Build(UnityEngine.Object.FindObjectOfType<CampMgr>());
				ShopScreens.Build();
				Social.Build(UnityEngine.Object.FindObjectOfType<CampMgr>());
				Root<ChatUI>("ChatUI");
				break;
			case "Guild":
				Social.Guild();
				return;
			case "DespairUI":
				Root<DespairUIMgr>("DespairUIMgr");
				return;
			case "CollectBooksUI":
				Root<CollectBooksMgr>("CollectBooksMgr");
				return;
			default:
				if (!Arena.MatchLevel(scene))
					Level.Build(scene);
				break;
			}
			Root<dfPanel>("PopupPanel");
		}

		// A section's controls stand under its root, which stays hidden until the section is viewed; the
		// engine's placeholders for them are made beside it, so they are moved under it as the scene holds them.
		static void Wire(string scene)
		{
			if (scene == "Camp")
				OptionSection.Build(UnityEngine.Object.FindObjectOfType<Option>());
			foreach (Section section in UnityEngine.Object.FindObjectsOfType<Section>())
			{
				if (section.root == null || section.root.transform.parent != section.transform)
					continue;
				foreach (Transform child in section.transform.Cast<Transform>().ToArray())
				{
					if (child != section.root.transform)
						child.SetParent(section.root.transform, false);
				}
			}
			foreach (Option option in UnityEngine.Object.FindObjectsOfType<Option>())
				DeviceLinkPanels.Build(option.link);
			Mail.Build(scene);
			Sections.Build(scene);
			Arena.Build(scene);
			Level.Wire();
			Modes.Build(scene);
		}

		// The game's GUI scripts stand on a control of the scene (a slot's ButtonDataBinding on its button, a tab's list
		// on its scroll panel),
		// which they take in their Awake: a script's placeholder gets one too.
		static void Control(Type type, GameObject placeholder)
		{
			if (type.Assembly != typeof(CampMgr).Assembly || typeof(dfControl).IsAssignableFrom(type))
				return;
			if (typeof(ButtonDataBinding).IsAssignableFrom(type))
				placeholder.AddComponent<dfButton>();
			else if (typeof(TabControl).IsAssignableFrom(type))
				placeholder.AddComponent<dfScrollPanel>();
			else
				placeholder.AddComponent<dfPanel>();
		}

		static T Root<T>(string name) where T : Component
		{
			return new GameObject(name).AddComponent<T>();
		}
	}

	/// <summary>
	/// The server address is a setting of this build: WebController's own defaults name fixed hosts.
	/// Points the client at the configured server once WebController has started.
	/// </summary>
	public class ServerSetting : MonoBehaviour
	{
		public WebController web;

		void Start()
		{
			StartCoroutine(Apply());
		}

		System.Collections.IEnumerator Apply()
		{
			while (WebController.Instance != web)
				yield return null;
			if (!string.IsNullOrEmpty(Scenes.ServerUrl))
				web.SetServer(Scenes.ServerUrl);
			Destroy(gameObject);
		}
	}
}
