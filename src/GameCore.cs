/*
 * Holds the game's process-wide settings and its third-party service hooks as static state on one
 * MonoBehaviour that survives scene loads. Awake starts the SDKs, and Start begins chat and a
 * timed tip loop. Init is called later by other code: it loads every stored option into the static
 * fields, writes defaults for missing keys, and flushes storage once. Property setters persist
 * changes through SaveDataMgr, and the graphics feature switches all derive from the order of
 * GraphicsLevel values. The remaining static methods forward analytics, push, sign-in, permission,
 * forum widget and ad calls, with sign-in and ad results delivered to one stored callback that is
 * cleared after use.
 */
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using BMNet;
using Facebook.Unity;
using SendBird;
using UnityEngine.Advertisements;

namespace Ire
{
    /// <summary>
    /// Nearly all state is static, so other code reads settings without holding a reference to this
    /// component. The instance is needed only for Unity callbacks, coroutines and the SDK callbacks
    /// that target instance methods.
    /// </summary>
    public class GameCore : MonoBehaviour
    {
        /// <summary>
        /// Five game-mode switches, each starting true.
        /// </summary>
        public static ConfigSettings config = new ConfigSettings();
        /// <summary>
        /// Set at the start of Init. Until then, OnApplicationPause and every analytics sender
        /// return early, and VisibleCape answers true without touching saved user data.
        /// </summary>
        public static bool IsInitialized = false;

        public static bool IsArenaOptimize = true;
        /// <summary>
        /// These fields are public, so code can assign them directly. Only the BGMVolume and
        /// ETCVolume setters also write the value to application data. Init fills both from
        /// storage.
        /// </summary>
        public static float bgmVolume = 1f;
        public static float etcVolume = 1f;
        private static bool useTargeting = true;
        private static bool useVibrate = true;
        /// <summary>
        /// Raised by the UseCensored and CameraType setters only when the value actually changes.
        /// Cleared by the ChangedOption getter.
        /// </summary>
        private static bool changedOption = false;
        private static GraphicsLevel graphicsLevel = GraphicsLevel.High;
        private static bool stickLock = false;
        private static ResolutionLevel resolutionLevel = ResolutionLevel.High;
        private static TextureLevel textureLevel = TextureLevel.High;
        /// <summary>
        /// Native screen size that SetResolution scales from. Init fills these from saved data or
        /// from the current Screen size. While either one is zero or negative, SetResolution does
        /// nothing.
        /// </summary>
        private static int screenWidth = 0;
        private static int screenHeight = 0;
        public static bool useCensored = false;
        public static CameraType cameraType;
        private static dfDynamicFont font = null;
        /// <summary>
        /// Single pending callback for a sign-in attempt. CallSNSEventReceiver invokes it at most
        /// once and then clears it. A new TryConnectSNS call replaces it.
        /// </summary>
        public static Action<bool> snsEventReceiver = null;
        /// <summary>
        /// Set by onDetectHack and read by CheckIfDetectHack.
        /// </summary>
        protected static bool detectHack = false;
        /// <summary>
        /// Single pending callback for the ad being shown. A later ShowAds call replaces it, and
        /// HandleShowAdsResult clears it after invoking it.
        /// </summary>
        private static System.Action<bool> adsEventReceiver = null;

        /// <summary>
        /// Declaration order matters: the Use* properties compare the integer values, so each level
        /// enables everything a lower level does. For example, Mid turns on weather, light effects,
        /// distortion and anisotropic filtering, but not fog or bloom.
        /// </summary>
        public enum GraphicsLevel
        {
            None,
            Low,
            Mid,
            High
        }

        /// <summary>
        /// SetResolution scales the saved native size by 0.5 for Low, 0.75 for Mid and 1 for High.
        /// </summary>
        public enum ResolutionLevel
        {
            Low,
            Mid,
            High
        }

        /// <summary>
        /// SetTextureQuality maps Low, Mid and High to masterTextureLimit 2, 1 and 0. Each step
        /// skips one mipmap level, so Low draws textures at a quarter of their width and height.
        /// </summary>
        public enum TextureLevel
        {
            Low,
            Mid,
            High
        }

        public class ConfigSettings
        {
            public bool arena = true;
            public bool bloodmemory = true;
            public bool salvation = true;
            public bool despair = true;
            public bool guild = true;
        }

        /// <summary>
        /// Read-and-reset. The first read after a censorship or camera change returns true, and
        /// later reads return false until the next change. So only one caller observes each change.
        /// </summary>
        public static bool ChangedOption
        {
            get
            {
                bool changed = changedOption;
                changedOption = false;
                return changed;
            }
        }

        #region Getter/Setter

        /// <summary>
        /// Like the other application-data setters below, this only calls WriteApplicationData.
        /// Flushing with SaveApplicationData is left to callers, as Init does at its end.
        /// </summary>
        public static float BGMVolume
        {
            get
            {
                return bgmVolume;
            }
            set
            {
                bgmVolume = value;
                SaveDataMgr.WriteApplicationData<float>("?tag=BGMVOLUME", bgmVolume);
            }
        }

        public static float ETCVolume
        {
            get
            {
                return etcVolume;
            }
            set
            {
                etcVolume = value;
                SaveDataMgr.WriteApplicationData<float>("?tag=ETCVOLUME", etcVolume);
            }
        }


        /// <summary>
        /// Fog needs High. With Graphics_Level at None, Low or Mid this is false.
        /// </summary>
        public static bool UseFog
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.High)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Weather is on at Mid and High only.
        /// </summary>
        public static bool UseWeather
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.Mid)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool UseTargeting
        {
            get
            {
                return GameCore.useTargeting;
            }
            set
            {
                GameCore.useTargeting = value;
                SaveDataMgr.WriteApplicationData<bool>("?tag=USETARGETING", useTargeting);
            }
        }

        public static bool UseVibrate
        {
            get
            {
                return GameCore.useVibrate;
            }
            set
            {
                GameCore.useVibrate = value;
                SaveDataMgr.WriteApplicationData<bool>("?tag=USEVIBRATE", useVibrate);
            }
        }

        public static bool StickLock
        {
            get
            {
                return stickLock;
            }
            set
            {
                GameCore.stickLock = value;
                SaveDataMgr.WriteApplicationData<bool>("?tag=STICKLOCK", stickLock);
            }
        }

        public static bool UseLightEffect
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.Mid)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Low is the threshold here, as for UseShadow and UseNormal, so these three are off only
        /// at None.
        /// </summary>
        public static bool UseLight
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.Low)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool UseShadow
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.Low)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool UseBloom
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.High)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool UseDistortion
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.Mid)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool UseAnisotropic
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.Mid)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool UseNormal
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.Low)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Every GraphicsLevel value is at least None, so the result depends only on useCensored:
        /// gore is shown unless censorship is on.
        /// </summary>
        public static bool UseGore
        {
            get
            {
                if ((int)GameCore.Graphics_Level >= (int)GameCore.GraphicsLevel.None)
                {
                    if (GameCore.useCensored)
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Kept in per-user data rather than application data, so the getter only loads it after
        /// Init. Before that it answers true. A missing key is written as true and saved at once,
        /// and the setter also saves immediately.
        /// </summary>
        public static bool VisibleCape
        {
            get
            {
                if (IsInitialized)
                {
                    bool visibleCape = true;
                    if (SaveDataMgr.LoadUserData<bool>("?tag=VisibleCape", out visibleCape) == false)
                    {
                        visibleCape = true;
                        SaveDataMgr.WriteUserData<bool>("?tag=VisibleCape", visibleCape);
                        SaveDataMgr.SaveUserData();
                    }

                    return visibleCape;
                }

                return true;
            }
            set
            {
                SaveDataMgr.WriteUserData<bool>("?tag=VisibleCape", value);
                SaveDataMgr.SaveUserData();
            }
        }

        /// <summary>
        /// Plain accessors for this level and the two below. They neither persist nor apply
        /// anything, so SetResolution and SetTextureQuality have to be called for a change to reach
        /// the screen.
        /// </summary>
        public static GraphicsLevel Graphics_Level
        {
            get
            {
                return GameCore.graphicsLevel;
            }
            set
            {
                GameCore.graphicsLevel = value;
            }
        }

        public static ResolutionLevel Resolution_Level
        {
            get
            {
                return GameCore.resolutionLevel;
            }
            set
            {
                GameCore.resolutionLevel = value;
            }
        }

        public static TextureLevel Texture_Level
        {
            get
            {
                return GameCore.textureLevel;
            }
            set
            {
                GameCore.textureLevel = value;
            }
        }

        /// <summary>
        /// Write-only. Assigning the current value is ignored, so ChangedOption is raised only by a
        /// real change. The value is written to application data but not flushed.
        /// </summary>
        public static bool UseCensored
        {
            set
            {
                if (GameCore.useCensored != value)
                {
                    changedOption = true;
                    GameCore.useCensored = value;
                    SaveDataMgr.WriteApplicationData<bool>("?tag=USECENSORED", GameCore.useCensored);
                }
            }
        }

        /// <summary>
        /// Write-only, with the same change check as UseCensored. The camera type is stored as its
        /// integer value, which Init casts back.
        /// </summary>
        public static CameraType CameraType
        {
            set
            {
                if (GameCore.cameraType != value)
                {
                    changedOption = true;
                    GameCore.cameraType = value;
                    SaveDataMgr.WriteApplicationData<int>("?tag=CAMERATYPE", (int)GameCore.cameraType);
                }
            }
        }

        public static dfDynamicFont Font
        {
            get { return font; }
            set { font = value; }
        }
        #endregion

        #region initialize

        /// <summary>
        /// Set in the Inspector.
        /// </summary>
        public string bundleversion = string.Empty;

        /// <summary>
        /// Runs before Start and before any Init call. It sets engine-wide options and starts the
        /// SDKs, and none of this depends on saved settings.
        /// </summary>
        void Awake()
        {
            // Dots are stripped before the value is handed to ResourcesMgr, so "1.2.3" becomes
            // "123".
            ResourcesMgr.version = bundleversion.Replace(".", string.Empty);

            // Caps rendering at 60 frames per second and keeps the device screen from sleeping
            // during play.
            Application.targetFrameRate = 60;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Keeps this object, and the SendBird dispatcher coroutine started on it below, alive
            // across scene loads.
            DontDestroyOnLoad(this as UnityEngine.Object);

            Application.runInBackground = true;

            // FB.Init completes asynchronously, and FacebookInit then calls ActivateApp. If the
            // SDK is already initialized, the app is activated right away.
            if (FB.IsInitialized == false)
            {
                FB.Init(this.FacebookInit);
            }
            else
            {
                FB.ActivateApp();
            }

            TuneSDK.Tune.Init("TUNE_ADVERTISER_ID", "TUNE_CONVERSION_KEY");
            TuneSDK.Tune.SetShouldAutoCollectDeviceLocation(false);
            TuneSDK.Tune.MeasureSession();

            // 100,000,000 bytes of disk cache for downloaded asset bundles.
            Caching.maximumAvailableDiskSpace = 100000000L; //100MB

            // With in-focus display set to None, notifications that arrive while the game is open
            // are not shown by the system. HandleNotificationReceived puts their body into chat
            // instead.
            OneSignal.StartInit("ONESIGNAL_APP_ID", "GOOGLE_PROJECT_NUMBER")
            .HandleNotificationReceived(HandleNotificationReceived)
            .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
            .EndInit();
            // Clears notifications already sitting in the device tray when the game starts.
            OneSignal.ClearOneSignalNotifications();

            // Routes the result of every later RequestPermission call to
            // HandleActionPermissionsRequestCompleted.
            PermissionsManager.ActionPermissionsRequestCompleted += HandleActionPermissionsRequestCompleted;

            // SendBird callbacks are dispatched through a coroutine on this object, which is why
            // it has to persist across scenes.
            SendBirdClient.SetupUnityDispatcher(this.gameObject);
            base.StartCoroutine(SendBirdClient.StartUnityDispatcher);

            InitAds();
        }

        /// <summary>
        /// Only the body text is forwarded to chat. Title and other payload fields are dropped.
        /// </summary>
        static void HandleNotificationReceived(OSNotification notification)
        {
            OSNotificationPayload payload = notification.payload;
            string message = payload.body;

            ChatMgr.AddSystemMessage(message, true);
        }

        /// <summary>
        /// Start runs after Awake, so chat is initialized once the SendBird dispatcher is already
        /// running.
        /// </summary>
        void Start()
        {
            ChatMgr.Init();

            StartCoroutine(VisibleTip());
        }

        /// <summary>
        /// Callback from FB.Init. ActivateApp is skipped if initialization did not succeed.
        /// </summary>
        void FacebookInit()
        {
            if (FB.IsInitialized == true)
            {
                FB.ActivateApp();
            }
        }

        /// <summary>
        /// Loads each stored option into its static field. For a missing key it uses a default, and
        /// the property setters write that default back. The changed flag collects these cases so
        /// SaveApplicationData runs once at the end, and not at all when every key was present.
        /// </summary>
        public void Init()
        {
            // Set first so that VisibleCape and the analytics senders treat the game as
            // initialized from this point on.
            GameCore.IsInitialized = true;

            bool changed = false;
            byte loadLevel = 0;
            // The graphics level is stored as a byte. SetDefaultGraphicsLevel supplies the value
            // when the key is absent.
            if (SaveDataMgr.LoadApplicationData<byte>("?tag=GRAPHICSLEVEL", out loadLevel) == false)
            {
                changed = true;
                graphicsLevel = SetDefaultGraphicsLevel();
            }
            else
            {
                graphicsLevel = (GraphicsLevel)loadLevel;
            }

            // Screen size is loaded before the resolution level because SetResolution scales these
            // values. If a key is absent and the value is not positive, the current Screen size is
            // used, for example 1920 by 1080.
            if (SaveDataMgr.LoadApplicationData<int>("?tag=SCREENWIDTH", out screenWidth) == false)
            {
                changed = true;
                if (screenWidth <= 0)
                {
                    screenWidth = Screen.width;
                }
            }

            if (SaveDataMgr.LoadApplicationData<int>("?tag=SCREENHEIGHT", out screenHeight) == false)
            {
                changed = true;
                if (screenHeight <= 0)
                {
                    screenHeight = Screen.height;
                }
            }

            byte loadResolution = 0;
            if (SaveDataMgr.LoadApplicationData<byte>("?tag=RESOLUTIONLEVEL", out loadResolution) == false)
            {
                changed = true;
                Resolution_Level = ResolutionLevel.High;
            }
            else
            {
                resolutionLevel = (ResolutionLevel)loadResolution;
                // A stored level is applied immediately, using the screen size loaded just above.
                SetResolution(resolutionLevel);
            }

            byte loadTextureQuality = 0;
            if (SaveDataMgr.LoadApplicationData<byte>("?tag=TEXTURELEVEL", out loadTextureQuality) == false)
            {
                changed = true;
                Texture_Level = TextureLevel.High;
            }
            else
            {
                textureLevel = (TextureLevel)loadTextureQuality;
                // A stored texture level is applied immediately to QualitySettings.
                SetTextureQuality(textureLevel);
            }

            if (SaveDataMgr.LoadApplicationData<float>("?tag=BGMVOLUME", out bgmVolume) == false)
            {
                changed = true;
                // Going through the setter writes the default 1 back, so the key exists on the
                // next launch. The same holds for the other setter calls in the missing-key
                // branches below.
                BGMVolume = 1f;
            }

            if (SaveDataMgr.LoadApplicationData<float>("?tag=ETCVOLUME", out etcVolume) == false)
            {
                changed = true;
                ETCVolume = 1f;
            }

            int type = 0;
            if (SaveDataMgr.LoadApplicationData<int>("?tag=CAMERATYPE", out type) == false)
            {
                changed = true;
                CameraType = CameraType.Normal;
            }
            else
            {
                // A stored camera type is cast back from its integer value without going through
                // the setter, so ChangedOption is not raised on load.
                cameraType = (CameraType)type;
            }

            if (SaveDataMgr.LoadApplicationData<bool>("?tag=USETARGETING", out useTargeting) == false)
            {
                changed = true;
                UseTargeting = true;
            }

            if (SaveDataMgr.LoadApplicationData<bool>("?tag=USEVIBRATE", out useVibrate) == false)
            {
                changed = true;
                UseVibrate = true;
            }

            if (SaveDataMgr.LoadApplicationData<bool>("?tag=STICKLOCK", out stickLock) == false)
            {
                changed = true;
                StickLock = false;
            }

            string lan = "EN";
            // An empty stored string counts as missing. Only then is the device language mapped to
            // a GameLanguage. Any system language not listed, such as Portuguese, becomes EN, and
            // the initial KR is always overwritten by one of the branches.
            if (SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out lan) == false || string.IsNullOrEmpty(lan))
            {
                changed = true;

                GameLanguage sys_language = GameLanguage.KR;
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.ChineseSimplified:
                        {
                            sys_language = GameLanguage.CS;
                        }
                        break;
                    case SystemLanguage.ChineseTraditional:
                        {
                            sys_language = GameLanguage.CT;
                        }
                        break;
                    case SystemLanguage.English:
                        {
                            sys_language = GameLanguage.EN;
                        }
                        break;
                    case SystemLanguage.French:
                        {
                            sys_language = GameLanguage.FR;
                        }
                        break;
                    case SystemLanguage.German:
                        {
                            sys_language = GameLanguage.DE;
                        }
                        break;
                    case SystemLanguage.Italian:
                        {
                            sys_language = GameLanguage.IT;
                        }
                        break;
                    case SystemLanguage.Japanese:
                        {
                            sys_language = GameLanguage.JP;
                        }
                        break;
                    case SystemLanguage.Korean:
                        {
                            sys_language = GameLanguage.KR;
                        }
                        break;
                    case SystemLanguage.Russian:
                        {
                            sys_language = GameLanguage.RU;
                        }
                        break;
                    case SystemLanguage.Spanish:
                        {
                            sys_language = GameLanguage.ES;
                        }
                        break;
                    case SystemLanguage.Thai:
                        {
                            sys_language = GameLanguage.TH;
                        }
                        break;
                    case SystemLanguage.Vietnamese:
                        {
                            sys_language = GameLanguage.VN;
                        }
                        break;
                    default:
                        {
                            sys_language = GameLanguage.EN;
                        }
                        break;
                }

                // Stored as the enum name, for example "JP". SetFont and GetGameLanguage read this
                // exact string.
                SaveDataMgr.WriteApplicationData<string>("?tag=LANGUAGE", sys_language.ToString());
            }

            // A single flush covers every default written above.
            if (changed)
            {
                SaveDataMgr.SaveApplicationData();
            }


            InitSNS();
            // SetFont reads the LANGUAGE key written above, so it must stay after the language
            // block.
            SetFont();

            InitNaverCafeHome();
        }

        /// <summary>
        /// A first launch therefore starts at None, where fog, weather, bloom, lights, shadows,
        /// normals and the other level-based effects are all off.
        /// </summary>
        private GraphicsLevel SetDefaultGraphicsLevel()
        {
            return GraphicsLevel.None;
        }

        /// <summary>
        /// Scales the native size and floors the result. For example, 1920x1080 becomes 1440x810 at
        /// Mid and 960x540 at Low, and stays 1920x1080 at High. Nothing happens until Init has a
        /// positive width and height.
        /// </summary>
        public static void SetResolution(ResolutionLevel resolution)
        {
            if (screenWidth <= 0 || screenHeight <= 0)
            {
                return;
            }

            int width = screenWidth;
            int height = screenHeight;
            switch (resolution)
            {
                case ResolutionLevel.Mid:
                    {
                        width = Mathf.FloorToInt(width * 0.75f);
                        height = Mathf.FloorToInt(height * 0.75f);
                    }
                    break;
                case ResolutionLevel.Low:
                    {
                        width = Mathf.FloorToInt(width * 0.5f);
                        height = Mathf.FloorToInt(height * 0.5f);
                    }
                    break;
            }
            // Always requests fullscreen.
            Screen.SetResolution(width, height, true);
        }

        /// <summary>
        /// Each level lowers the mipmap that is uploaded: 0 keeps full size, 1 halves and 2
        /// quarters every texture's dimensions.
        /// </summary>
        public static void SetTextureQuality(TextureLevel texture)
        {
            switch (texture)
            {
                case TextureLevel.High:
                    {
                        QualitySettings.masterTextureLimit = 0;
                    }
                    break;
                case TextureLevel.Mid:
                    {
                        QualitySettings.masterTextureLimit = 1;
                    }
                    break;
                case TextureLevel.Low:
                    {
                        QualitySettings.masterTextureLimit = 2;
                    }
                    break;
            }
        }


        /// <summary>
        /// Reads the stored language name and loads the prefab "UI/Font/Font_" followed by that
        /// name, for example "UI/Font/Font_KR". The prefab must carry a dfDynamicFont component.
        /// RefreshAll then redraws existing dfGUI controls with the new font.
        /// </summary>
        public static void SetFont()
        {
            string lan = "EN";
            SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out lan);

            GameObject obj = ResourcesMgr.LoadResource("UI/Font/Font_" + lan) as GameObject;
            font = obj.GetComponent<dfDynamicFont>();
            dfGUIManager.RefreshAll(true);
        }

        #endregion

        #region Debug Log

        /// <summary>
        /// Calls to this and every other Conditional method in this region, including evaluation of
        /// their arguments, are removed from callers unless the USE_LOG symbol is defined.
        /// </summary>
        [Conditional("USE_LOG")]
        public static void LogDebug(string strMsg)
        {
        }

        /// <summary>
        /// Passing a sender lets the log entry select that object in the Unity editor. A null
        /// sender logs without context.
        /// </summary>
        [Conditional("USE_LOG")]
        public static void LogDebug(MonoBehaviour sender, string strMsg)
        {
            if (sender != null)
            {
                UnityEngine.Debug.Log(strMsg, sender);
            }
            else
            {
                UnityEngine.Debug.Log(strMsg);
            }
        }

        [Conditional("USE_LOG")]
        public static void LogWarning(string strMsg)
        {
        }

        [Conditional("USE_LOG")]
        public static void LogWarning(MonoBehaviour sender, string strMsg)
        {
            if (sender != null)
            {
                UnityEngine.Debug.LogWarning(strMsg, sender);
            }
            else
            {
                UnityEngine.Debug.LogWarning(strMsg);
            }
        }

        [Conditional("USE_LOG")]
        public static void LogError(string strMsg)
        {
        }

        [Conditional("USE_LOG")]
        public static void LogError(MonoBehaviour sender, string strMsg)
        {
            if (sender != null)
            {
                UnityEngine.Debug.LogError(strMsg, sender);
            }
            else
            {
                UnityEngine.Debug.LogError(strMsg);
            }
        }

        [Conditional("USE_LOG")]
        public static void Assert(bool assert, string strMsg)
        {
        }

        [Conditional("USE_LOG")]
        public static void Assert(MonoBehaviour sender, bool assert, string strMsg)
        {
            if (assert == false)
            {
            }
        }

        #endregion Debug Log


        #region Tune

        /// <summary>
        /// Each Send_ method in this region reports one named event to Tune, and does nothing
        /// before Init has run.
        /// </summary>
        public static void Send_PrologueComplete()
        {
            if (IsInitialized == false)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("prologuecomplete");
            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// Returns without sending when there is no Player or no equipped weapon, since the event
        /// always carries the weapon index.
        /// </summary>
        public static void Send_StartTutorial(int tutorial_index)
        {
            if (IsInitialized == false)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("starttutorial");
            // Each attribute pairs a fixed label such as "PlayerLv=" with the value, so Tune
            // reports can be filtered by label.
            myEvent.attribute1 = Util.AppendString("TutorialIndex=", tutorial_index);
            myEvent.attribute2 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute3 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        public static void Send_Login(string id)
        {
            if (IsInitialized == false)
            {
                return;
            }

            // The login id becomes the Tune user id for all later events in the session.
            TuneSDK.Tune.SetUserId(id);
            TuneSDK.Tune.MeasureEvent("login");
        }

        /// <summary>
        /// Only item types whose numeric value is below 100 are reported. Larger values produce no
        /// event.
        /// </summary>
        public static void Send_FirstWeapon(BMNet.ItemType type)
        {
            if (IsInitialized == false)
            {
                return;
            }

            if ((int)type < 100)
            {
                TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("firstweapon");
                myEvent.attribute1 = type.ToString();

                TuneSDK.Tune.MeasureEvent(myEvent);
            }
        }

        /// <summary>
        /// Quest events need the current quest in GameMgr.game_data as well as a player with an
        /// equipped weapon. If any of these is missing, the event is dropped.
        /// </summary>
        public static void Send_StartQuest()
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("startquest");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// Same checks as Send_StartQuest. The play time is sent in the event's rating field.
        /// </summary>
        public static void Send_SuccessQuest(float play_time)
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("successquest");
            myEvent.rating = play_time;
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        public static void Send_FailQuest()
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("failquest");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// Needs no quest data. Only the player level and weapon index are sent.
        /// </summary>
        public static void SendClearAllQuest(int level)
        {
            if (IsInitialized == false)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("clearallquest");
            myEvent.attribute1 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute2 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// Attribute5 carries the reason instead of the weapon index, yet a weapon must still be
        /// equipped for the event to be sent. Send_PlayerRevive follows the same pattern.
        /// </summary>
        public static void Send_PlayerDie(string reason)
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("playerdie");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("Reason=", reason);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        public static void Send_PlayerRevive(string reason)
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("playerrevive");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("Reason=", reason);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        public static void Send_UsePortion()
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("useportion");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// MonsterIndex replaces PlayerLv in attribute4. Send_PartAttack and Send_KillMonster use
        /// the same layout.
        /// </summary>
        public static void Send_BackAttack(int monster_index)
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("backattack");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("MonsterIndex=", monster_index);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        public static void Send_FatalAttack()
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("fatalattack");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        public static void Send_PartAttack(int monster_index)
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("partattack");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("MonsterIndex=", monster_index);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        public static void Send_KillMonster(int monster_index)
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("killmonster");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("MonsterIndex=", monster_index);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// Reported only during story quests. The event name carries the choice, "useauto" or
        /// "nouseauto", and attribute2 is not set.
        /// </summary>
        public static void Send_UseAutoPlay(bool use_auto)
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            if (GameMgr.game_data.QuestType != QuestType.Story)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent();
            if (use_auto)
            {
                myEvent.name = "useauto";
            }
            else
            {
                myEvent.name = "nouseauto";
            }
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        public static void Send_FindTresure()
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("findtresure");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("PlayerLv=", player.Level);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// Attribute4 carries the equipped weapon's type rather than the player level.
        /// </summary>
        public static void Send_UseWeapon()
        {
            if (IsInitialized == false)
            {
                return;
            }

            if (GameMgr.game_data == null)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            SDataItem data = player.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
            if (data == null)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("useweapon");
            myEvent.attribute1 = Util.AppendString("QuestIndex=", GameMgr.game_data.Index);
            myEvent.attribute2 = Util.AppendString("QuestType=", GameMgr.game_data.QuestType);
            myEvent.attribute3 = Util.AppendString("QuestLv=", GameMgr.game_data.QuestLevel);
            myEvent.attribute4 = Util.AppendString("WeaponType=", data.Type);
            myEvent.attribute5 = Util.AppendString("WeaponIndex=", data.Index);

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// Marks the user as paying on the first purchase. Revenue is quantity times BuyPrice with
        /// quantity fixed at 1, so a BuyPrice of 4.99 is reported as 4.99 USD. The order id goes
        /// into advertiserRefId, and the sku names the single line item.
        /// </summary>
        public static void Send_Purchase(string sku, string order_id, SDataPremiumShop item_data)
        {
            if (IsInitialized == false)
            {
                return;
            }

            Player player = Player.Instance;
            if (player == null)
            {
                return;
            }

            if (TuneSDK.Tune.GetIsPayingUser() == false)
            {
                TuneSDK.Tune.SetPayingUser(true);
            }

            int quantity = 1;
            double revenue = quantity * item_data.BuyPrice;

            TuneSDK.TuneItem price_item = new TuneSDK.TuneItem();
            price_item.name = sku;
            price_item.attribute1 = item_data.Index.ToString();
            price_item.attribute2 = item_data.Category.ToString();
            price_item.unitPrice = item_data.BuyPrice;
            price_item.quantity = quantity;
            price_item.revenue = revenue;

            TuneSDK.TuneItem[] items = new TuneSDK.TuneItem[]
            {
                price_item
            };

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("purchase");
            myEvent.quantity = quantity;
            myEvent.revenue = revenue;
            myEvent.currencyCode = "USD";
            myEvent.advertiserRefId = order_id;
            myEvent.level = player.Level;
            myEvent.eventItems = items;

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        /// <summary>
        /// Called only from onClickNaverCafeBanner. The stored language name is attached when
        /// present, otherwise the event goes out without attributes.
        /// </summary>
        private static void Send_ClickBanner()
        {
            if (IsInitialized == false)
            {
                return;
            }

            TuneSDK.TuneEvent myEvent = new TuneSDK.TuneEvent("clickbanner");
            string language = string.Empty;
            if (SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language) == true)
            {
                myEvent.attribute1 = Util.AppendString("Channer=", language);
            }

            TuneSDK.Tune.MeasureEvent(myEvent);
        }

        #endregion Tune

        #region SNS

        /// <summary>
        /// Drops any sign-in callback left over from before Init and subscribes to Google Play
        /// connection results.
        /// </summary>
        private static void InitSNS()
        {
            snsEventReceiver = null;

            GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        }

        /// <summary>
        /// Waits for OneSignal to report its ids, then registers the user id with the game server
        /// only when it differs from the one saved under GCM. For example, a second launch with the
        /// same id sends nothing.
        /// </summary>
        public static void RegisterGCM()
        {
            OneSignal.IdsAvailable(delegate (string userId, string pushToken)
            {
                // Clearing the delegate makes this callback one-shot, so later id updates do not
                // re-enter it.
                OneSignal.idsAvailableDelegate = null;

                string curToken = string.Empty;
                SaveDataMgr.LoadApplicationData<string>("?tag=GCM", out curToken);
                if (userId != string.Empty && curToken != userId)
                {
                    // The id is saved before the server request, so the next comparison is against
                    // this id whatever the request's outcome.
                    SaveDataMgr.WriteApplicationData<string>("?tag=GCM", userId);
                    SaveDataMgr.SaveApplicationData();

                    WebController.Instance.SendPushRegisteredId(BMNet.DeviceType.Android, userId, OnPushIdRegistered);
                }
            });
        }

        /// <summary>
        /// Builds OneSignal tags: PushAgree is "0" when all push is off, "1" when push is on
        /// without night push, and "2" when both are on. The tag is omitted without a Player. Local
        /// holds the stored language name when one exists.
        /// </summary>
        public static void SendOneSignalTags()
        {
            Dictionary<string, string> osTags = new Dictionary<string, string>();
            Player player = Player.Instance;
            if (player != null)
            {
                if (player.PushAgree.push_all == true)
                {
                    if (player.PushAgree.push_night == true)
                    {
                        osTags.Add("PushAgree", "2");
                    }
                    else
                    {
                        osTags.Add("PushAgree", "1");
                    }
                }
                else
                {
                    osTags.Add("PushAgree", "0");
                }
            }

            string language = string.Empty;
            if (SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language) == true)
            {
                osTags.Add("Local", language);
            }

            OneSignal.SendTags(osTags);
        }

        /// <summary>
        /// Returns without calling the receiver when already connected, so callers must check
        /// IsSNSConnected themselves for that case. Otherwise the receiver waits for
        /// ActionConnectionResultReceived.
        /// </summary>
        public static void TryConnectSNS(System.Action<bool> receiver)
        {
            if (IsSNSConnected() == true)
            {
                return;
            }

            snsEventReceiver = receiver;

            SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
        }

        /// <summary>
        /// Requests location and external storage together. The combined result arrives in
        /// HandleActionPermissionsRequestCompleted.
        /// </summary>
        public static void RequestPermission()
        {
            SA.Common.Pattern.Singleton<PermissionsManager>.Instance.RequestPermissions(new AN_Permission[]
            {
                AN_Permission.ACCESS_FINE_LOCATION,
                AN_Permission.WRITE_EXTERNAL_STORAGE
            });
        }

        /// <summary>
        /// Closing either denial popup requests the permissions again, so the player loops between
        /// request and popup until both are granted.
        /// </summary>
        void OnShouldShowPermission(AndroidDialogResult is_ok)
        {
            RequestPermission();
        }

        public static bool IsAllPermissionsGranted()
        {
            return PermissionsManager.IsPermissionGranted(AN_Permission.ACCESS_FINE_LOCATION) &&
                PermissionsManager.IsPermissionGranted(AN_Permission.WRITE_EXTERNAL_STORAGE);
        }

        /// <summary>
        /// Any denied permission shows a popup in Korean or English depending on the device
        /// language. Only when none is denied does InitGUI continue.
        /// </summary>
        void HandleActionPermissionsRequestCompleted(AN_GrantPermissionsResult res)
        {
            bool isAllPermissionsGranted = true;

            foreach (KeyValuePair<AN_Permission, AN_PermissionState> pair in res.RequestedPermissionsState)
            {
                if (pair.Value == AN_PermissionState.DENIED)
                {
                    isAllPermissionsGranted = false;
                }
            }

            if (isAllPermissionsGranted == false)
            {
                AndroidMessage popup = null;

                // When the system would not show the request rationale for either permission, the
                // player has chosen not to be asked again. The popup then points to the app
                // settings instead of asking for another try.
                if (PermissionsManager.ShouldShowRequestPermission(AN_Permission.ACCESS_FINE_LOCATION) == false &&
                    PermissionsManager.ShouldShowRequestPermission(AN_Permission.WRITE_EXTERNAL_STORAGE) == false)
                {
                    switch (Application.systemLanguage)
                    {
                        case SystemLanguage.Korean:
                            {
                                popup = AndroidMessage.Create("권한 설정 거부", "권한 요청에 대해 다시 묻지 않기를 체크하셨습니다.\n게임을 실행하기 위해 앱 설정에서 권한을 승인해주시기 바랍니다.");
                            }
                            break;
                        default:
                            {
                                popup = AndroidMessage.Create("Deny Permission", "You have checked to hide the permission request.\nPlease allow permissions to run this game.");
                            }
                            break;
                    }
                }
                else
                {
                    switch (Application.systemLanguage)
                    {
                        case SystemLanguage.Korean:
                            {
                                popup = AndroidMessage.Create("권한 설정 거부", "권한 요청을 거절하셨습니다.\nIRE는 게임 실행을 위해 필수적인 기능의 권한만을 요청드립니다.\n다시 한번 권한 요청 수락을 부탁드립니다.");
                            }
                            break;
                        default:
                            {
                                popup = AndroidMessage.Create("Deny Permission", "You have denied device permissions.\nIre requires minimum permisions necessary to run the game.\nPlease allow permissions.");
                            }
                            break;
                    }
                }

                popup.ActionComplete += OnShouldShowPermission;
            }
            else
            {
                // Looks up the scene's InitGUI and hands control back to it once everything is
                // granted.
                InitGUI ig = UnityEngine.Object.FindObjectOfType<InitGUI>();
                ig.OnPermission();
            }
        }

        /// <summary>
        /// SUCCESS reports true and any other code except USER_CANCELED reports false.
        /// </summary>
        private static void ActionConnectionResultReceived(GooglePlayConnectionResult result)
        {
            if (result.IsSuccess)
            {
            }

            switch (result.code)
            {
                case GP_ConnectionResultCode.SUCCESS:
                    {
                        CallSNSEventReceiver(true);
                    }
                    break;
                // A cancelled sign-in calls nothing, so the receiver stays stored until the next
                // result or TryConnectSNS call.
                case GP_ConnectionResultCode.USER_CANCELED:
                    {
                    }
                    break;
                default:
                    {
                        CallSNSEventReceiver(false);
                    }
                    break;
            }
        }

        private static void OnPushIdRegistered(object data)
        {
        }

        /// <summary>
        /// Clearing after the call means each receiver fires at most once, even if more results
        /// arrive.
        /// </summary>
        private static void CallSNSEventReceiver(bool res)
        {
            if (snsEventReceiver == null)
            {
                return;
            }

            snsEventReceiver(res);
            snsEventReceiver = null;
        }

        public static bool IsSNSConnected()
        {
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Measures a new Tune session each time the game returns from the background, but only
        /// after Init.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (GameCore.IsInitialized == false)
            {
                return;
            }

            if (pauseStatus == false)
            {
                TuneSDK.Tune.MeasureSession();
            }
        }

        /// <summary>
        /// Disconnects chat when the application exits.
        /// </summary>
        void OnApplicationQuit()
        {
            ChatMgr.Disconnect();
        }

        #region Tip
        /// <summary>
        /// First checks after 10 seconds. When ChatUI exists, it posts one tip and waits 300
        /// seconds; otherwise it retries after 5 seconds. Loops for the life of this object.
        /// </summary>
        IEnumerator VisibleTip()
        {
            float delay = 10f;
            while (true)
            {
                yield return new WaitForSeconds(delay);

                if (ChatUI.Instance != null)
                {
                    delay = 300f;
                    // Random.Range with integers excludes the upper bound, so keys run from
                    // "Tip_000" to "Tip_117". For example, 7 becomes "Tip_007". Keys missing from
                    // the localization table are skipped silently.
                    string tip_keyword = Util.AppendString("Tip_", string.Format("{0:000}", UnityEngine.Random.Range(0, 118)));

                    SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find(tip_keyword);
                    if (local != null)
                    {
                        // The boolean passed to AddTipMessage is true only in the camp and guild
                        // scenes.
                        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp ||
                            SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild)
                        {
                            ChatMgr.AddTipMessage(string.Format("[TIP] {0}", local.Contents), true);
                        }
                        else
                        {
                            ChatMgr.AddTipMessage(string.Format("[TIP] {0}", local.Contents), false);
                        }
                    }
                }
                else
                {
                    delay = 5f;
                }
            }
        }
        #endregion

        #region Naver Cafe

        /// <summary>
        /// Turns off widget video recording and hides the widget when the SDK unloads.
        /// ShowNaverCafeHome reapplies this before every open.
        /// </summary>
        public static void InitNaverCafeHome()
        {
            GLink.sharedInstance().setUseWidgetVideoRecord(false);
            GLink.sharedInstance().setShowWidgetWhenUnloadSDK(false);
        }

        /// <summary>
        /// Sets the channel from the stored game language before opening the cafe home.
        /// </summary>
        public static void ShowNaverCafeHome()
        {
            InitNaverCafeHome();

            string channel_code = GetGameLanguage();
            GLink.sharedInstance().setChannelCode(channel_code);
            GLink.sharedInstance().executeHome();
        }

        public static void HideNaverCafeHome()
        {
            GLink.sharedInstance().stop();
        }

        /// <summary>
        /// Opens one article in the channel that matches the stored game language.
        /// </summary>
        public static void OpenArticle(int article_id)
        {
            string channel_code = GetGameLanguage();
            GLink.sharedInstance().setChannelCode(channel_code);
            GLink.sharedInstance().executeArticle(article_id);
        }

        public static void MatchNaverCafeID(string character_name)
        {
            GLink.sharedInstance().syncGameUserId(character_name);
        }

        /// <summary>
        /// Acts only while CampMgr exists: closes the cafe, opens the event shop, then reports the
        /// click. Outside the camp the banner click does nothing.
        /// </summary>
        public static void onClickNaverCafeBanner(string appScheme)
        {
            if (CampMgr.Instance != null)
            {
                HideNaverCafeHome();

                CampMgr.Instance.ViewEventShop();
                Send_ClickBanner();
            }
        }

        /// <summary>
        /// Instance method that forwards to the static handler, so the banner callback can target
        /// this component.
        /// </summary>
        void onClickBanner(string appScheme)
        {
            onClickNaverCafeBanner(appScheme);
        }

        public static void OnPostNaverCafeComment(int article_id)
        {
        }

        #endregion

        #region Channel

        /// <summary>
        /// Maps the stored language to a cafe channel code: EN, KR and JP give "en", "ko" and "ja",
        /// and every other language or a missing key gives "en". The stored string must be a
        /// GameLanguage name, since Enum.Parse throws on any other text.
        /// </summary>
        public static string GetGameLanguage()
        {
            string language = "EN";

            if (SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language))
            {
                GameLanguage use_language = (GameLanguage)System.Enum.Parse(typeof(GameLanguage), language);
                switch (use_language)
                {
                    case GameLanguage.EN:
                        return "en";
                    case GameLanguage.KR:
                        return "ko";
                    case GameLanguage.JP:
                        return "ja";
                }
            }

            return "en";
        }

        #endregion

        #region Advertisement

        /// <summary>
        /// Called from Awake, so ads start loading before any Init.
        /// </summary>
        public static void InitAds()
        {
            Advertisement.Initialize("UNITY_ADS_GAME_ID");
        }

        /// <summary>
        /// Shows the ad only when the placement is ready, and returns whether it started. When the
        /// ad is not ready, a toast is shown through CampMgr and the receiver is never called.
        /// </summary>
        public static bool ShowAds(string placement_id, System.Action<bool> receiver)
        {
            if (IsAdsReady(placement_id) == true)
            {
                adsEventReceiver = receiver;

                ShowOptions options = new ShowOptions
                {
                    resultCallback = HandleShowAdsResult
                };

                Advertisement.Show(placement_id, options);

                return true;
            }

            CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOMORE_AD_NOW"));
            return false;
        }

        public static bool IsAdsReady(string placement_id)
        {
            if (Advertisement.IsReady(placement_id) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A finished ad reports true, while a skipped or failed one reports false. The receiver is
        /// cleared afterwards, so it fires at most once per ShowAds.
        /// </summary>
        static void HandleShowAdsResult(ShowResult result)
        {
            if (adsEventReceiver == null)
            {
                return;
            }

            switch (result)
            {
                case ShowResult.Finished:
                    adsEventReceiver(true);
                    break;
                case ShowResult.Skipped:
                    adsEventReceiver(false);
                    break;
                case ShowResult.Failed:
                    adsEventReceiver(false);
                    break;
            }
            adsEventReceiver = null;
        }
        #endregion

        #region jailbreak

        /// <summary>
        /// Records the detection and, once the player has a name, runs the check immediately.
        /// Otherwise the flag waits until some caller invokes CheckIfDetectHack.
        /// </summary>
        void onDetectHack(string message)
        {
            detectHack = true;
            if (Player.Instance.Name != string.Empty)
            {
                CheckIfDetectHack(Player.Instance.Name);
            }
        }

        /// <summary>
        /// Returns false while nothing has been detected. Otherwise it tags the detection with the
        /// user id when one is given, shows an alert and returns true. The app quits when the alert
        /// closes.
        /// </summary>
        public static bool CheckIfDetectHack(string userid)
        {
            if (detectHack)
            {
                if (userid != string.Empty)
                {
                    AppGuardUnityManager.Instance.setUserId(userid);
                }
                IOSMessage alert = IOSMessage.Create("Alert", "This app will be terminated because a security policy violation has been detected!");
                if (alert != null)
                {
                    alert.OnComplete += onMessageClose;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exits the application after the detection alert is dismissed.
        /// </summary>
        private static void onMessageClose()
        {
            Application.Quit();
        }

        #endregion

    }
}
