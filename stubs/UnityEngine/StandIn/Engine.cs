// Stand-in for Unity's player loop (Unity engine): the frame loop the host drives, the live objects, end-of-frame destruction and scene loading.
//
// One Tick is one frame of a fixed FrameTime (1/30 s, scaled by Time.timeScale for game time), so runs repeat exactly:
//   Start (for components that have not started), FixedUpdate, Physics.StepPhysics (triggers), Update, Invoke timers,
//   coroutines, LateUpdate, WaitForEndOfFrame coroutines, then the objects Destroy asked for, then the scenes LoadScene asked for.
// Scenes: the host names them in build order (SceneNames) and builds a scene's root objects (SceneBuilder). Objects made while
// SceneBuilder runs belong to that scene, and their Awake/OnEnable wait until the builder is done (as when Unity loads a scene).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;

		static string s_DataFolder;
		static string s_PersistentFolder;

		// Live GameObjects and the components with per-frame messages, in creation order.
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Component> s_Components = new List<Component>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<SceneRequest> s_SceneQueue = new List<SceneRequest>();
		static readonly List<Scene> s_LoadedScenes = new List<Scene>();
		static Scene s_ActiveScene;

		// Game time (scaled) and its frame state; Time reads these.
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_LevelLoadTime;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static int s_FrameCount;
		internal static bool s_InEndOfFrame;

		// The scene whose SceneBuilder is running, and the components whose Awake waits for it.
		internal static string s_BuildingScene;
		internal static readonly List<Component> s_Pending = new List<Component>();

		class SceneRequest
		{
			public int index;
			public LoadSceneMode mode;
		}

		/// <summary>Scene names in build order (index = build index).</summary>
		public static string[] SceneNames = new string[0];

		/// <summary>Builds the root objects of the named scene; the host sets it.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>Fills a prefab the project does not ship (path, blank template); the host sets it, as it builds scenes.</summary>
		public static Action<string, GameObject> PrefabBuilder;

		/// <summary>The type of asset an untyped Resources.Load of the path finds (e.g. Texture2D for a picture), or null for a prefab; the host sets it.</summary>
		public static Func<string, Type> AssetTypeOf;

		/// <summary>Readies a placeholder object before a component of the given type is put on it (e.g. the control a GUI script stands on); the host sets it.</summary>
		public static Action<Type, GameObject> PlaceholderBuilder;

		/// <summary>Raised after a scene has been built (single or additive).</summary>
		public static event Action<string> SceneLoaded;

		/// <summary>Raised when a page opens outside the game's screens (the browser, a web view, the cafe), with what and where.</summary>
		public static event Action<string> PageOpened;

		internal static void OpenPage(string page)
		{
			if (PageOpened != null)
				PageOpened(page);
		}

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>The data/ folder the asset bundles are read from.</summary>
		public static string DataFolder
		{
			get
			{
				if (s_DataFolder == null)
					s_DataFolder = FindDataFolder();
				return s_DataFolder;
			}
			set { s_DataFolder = value; }
		}

		/// <summary>Where PlayerPrefs and Application.persistentDataPath live.</summary>
		public static string PersistentFolder
		{
			get
			{
				if (s_PersistentFolder == null)
					s_PersistentFolder = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
				Directory.CreateDirectory(s_PersistentFolder);
				return s_PersistentFolder;
			}
			set
			{
				s_PersistentFolder = value;
				PlayerPrefs.Forget();
			}
		}

		/// <summary>The live GameObjects of the loaded scenes (not templates), in creation order.</summary>
		public static IEnumerable<GameObject> AllObjects
		{
			get
			{
				for (int i = 0; i < s_Objects.Count; i++)
				{
					GameObject go = s_Objects[i];
					if (!go.m_Destroyed && !go.transform.root.gameObject.m_IsTemplate)
						yield return go;
				}
			}
		}

		/// <summary>Runs one frame.</summary>
		public static void Tick()
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = FrameTime;
			s_DeltaTime = FrameTime * Time.timeScale;
			// Sums in double of the exact step, so that 30 frames make exactly one second.
			s_UnscaledTime += 1.0 / 30.0;
			s_Time += 1.0 / 30.0 * Time.timeScale;

			RunStarts();
			CallAll("FixedUpdate");
			Physics.StepPhysics();
			CallAll("Update");
			Invokes.Run();
			Coroutines.Run(false);
			CallAll("LateUpdate");
			s_InEndOfFrame = true;
			Coroutines.Run(true);
			s_InEndOfFrame = false;
			RunDestroyQueue();
			RunSceneQueue();
			s_Objects.RemoveAll(o => o.m_Destroyed);
			s_Components.RemoveAll(c => c.m_Destroyed);
		}

		/// <summary>Runs frames for this many seconds of unscaled time.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 0.0001);
			Frames(frames);
		}

		/// <summary>Runs n frames.</summary>
		public static void Frames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++)
				Tick();
		}

		/// <summary>Destroys every object and timer and sets time back to 0, so a test starts clean.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.transform.parent == null)
					Lifecycle.Destroy(go);
			}
			s_Objects.Clear();
			s_Components.Clear();
			s_Pending.Clear();
			s_DestroyQueue.Clear();
			s_SceneQueue.Clear();
			s_LoadedScenes.Clear();
			s_ActiveScene = new Scene();
			s_BuildingScene = null;
			Coroutines.Clear();
			Invokes.Clear();
			Resources.Forget();
			s_Time = s_UnscaledTime = s_LevelLoadTime = 0;
			s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
			s_InEndOfFrame = false;
			Time.timeScale = 1f;
			QuitRequested = false;
		}

		// ---- objects ----

		internal static string SceneForNewObjects
		{
			get { return s_BuildingScene ?? s_ActiveScene.name; }
		}

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
		}

		// Components that have per-frame messages are called by the loop.
		internal static void Track(Component c)
		{
			Type t = c.GetType();
			if (Messages.Has(t, "Start") || Messages.Has(t, "Update") || Messages.Has(t, "LateUpdate") || Messages.Has(t, "FixedUpdate"))
				s_Components.Add(c);
		}

		static bool Runs(Component c)
		{
			return !c.m_Destroyed && c.m_Awoken && Lifecycle.IsEnabled(c) && c.gameObject.activeInHierarchy;
		}

		static void RunStarts()
		{
			// Components made by a Start get their Start in the same pass.
			for (int i = 0; i < s_Components.Count; i++)
			{
				Component c = s_Components[i];
				if (!c.m_Started && Runs(c))
				{
					c.m_Started = true;
					Messages.Call(c, "Start");
				}
			}
		}

		static void CallAll(string message)
		{
			int count = s_Components.Count;
			for (int i = 0; i < count; i++)
			{
				Component c = s_Components[i];
				if (c.m_Started && Runs(c))
					Messages.Call(c, message);
			}
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (!s_DestroyQueue.Contains(obj))
				s_DestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			Lifecycle.Destroy(obj);
		}

		static void RunDestroyQueue()
		{
			// Objects destroyed from an OnDestroy here go in this same pass.
			while (s_DestroyQueue.Count > 0)
			{
				Object obj = s_DestroyQueue[0];
				s_DestroyQueue.RemoveAt(0);
				Lifecycle.Destroy(obj);
			}
		}

		// ---- scenes ----

		internal static int SceneIndex(string name)
		{
			return Array.IndexOf(SceneNames, name);
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < SceneNames.Length ? SceneNames[index] : null;
		}

		internal static IList<Scene> LoadedScenes
		{
			get { return s_LoadedScenes; }
		}

		internal static Scene ActiveScene
		{
			get { return s_ActiveScene; }
		}

		internal static double LevelLoadTime
		{
			get { return s_LevelLoadTime; }
		}

		// LoadScene: at the end of this frame, as Unity does.
		internal static void QueueScene(int index, LoadSceneMode mode)
		{
			SceneRequest request = new SceneRequest();
			request.index = index;
			request.mode = mode;
			s_SceneQueue.Add(request);
		}

		static void RunSceneQueue()
		{
			// A scene built here may ask for another one: that loads in this same pass.
			for (int guard = 0; guard < 16; guard++)
			{
				if (s_SceneQueue.Count == 0)
					return;
				SceneRequest request = s_SceneQueue[0];
				s_SceneQueue.RemoveAt(0);
				LoadNow(request.index, request.mode);
			}
		}

		static void LoadNow(int index, LoadSceneMode mode)
		{
			string name = SceneName(index);
			if (name == null)
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded.");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in s_Objects.ToArray())
				{
					if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad && !go.m_IsTemplate)
						Lifecycle.Destroy(go);
				}
				s_LoadedScenes.Clear();
				s_DestroyQueue.RemoveAll(o => o.m_Destroyed);
			}
			Scene scene = new Scene(name, index);
			s_LoadedScenes.Add(scene);
			if (mode == LoadSceneMode.Single)
			{
				s_ActiveScene = scene;
				s_LevelLoadTime = s_Time;
			}
			Build(name);
			Action<string> loaded = SceneLoaded;
			if (loaded != null)
				loaded(name);
		}

		static void Build(string name)
		{
			string outer = s_BuildingScene;
			s_BuildingScene = name;
			try
			{
				if (SceneBuilder != null)
					SceneBuilder(name);
			}
			finally
			{
				s_BuildingScene = outer;
			}
			if (outer != null)
				return;
			Component[] pending = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (Component c in pending)
				c.m_Pending = false;
			foreach (Component c in pending)
			{
				if (!c.m_Destroyed)
					Placeholders.Fill(c);
			}
			foreach (Component c in pending)
			{
				if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
					Lifecycle.Activate(c);
			}
		}

		internal static void UnloadScene(string name)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.transform.parent == null && go.m_Scene == name && !go.m_DontDestroyOnLoad && !go.m_IsTemplate)
					Lifecycle.Destroy(go);
			}
			s_LoadedScenes.RemoveAll(s => s.name == name);
		}

		// The repository's data/ folder: the nearest "data" folder above the program.
		static string FindDataFolder()
		{
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "data");
				if (Directory.Exists(candidate))
					return candidate;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "data");
		}
	}
}
