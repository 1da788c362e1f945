/*
 * Runs the startup screen. It hides the server, age and policy panels, shows a localized
 * "updating" label and the bundle version, then asks the web layer for a version check. The reply
 * sets the resource URL and leads, after an optional client-id registration, to loading the
 * default data, premium shop and localization bundles, with the progress bar moving to 0.4, 0.6
 * and 1.0. Login follows, by SNS or by device, then character and inventory requests; at the end
 * the tap label appears and TabToContinue picks the next scene. The policy path
 * (LoadPolicyAssetBundle, VisiblePolicy, OnConfirmPolicy, OnEndPolicy) also ends by starting the
 * same bundle load.
 */
using UnityEngine;
using System.Collections;
using BMNet;
using System;

namespace Ire
{
	public class UpdateGUI : MonoBehaviour
	{
		public dfPanel		update;
		public dfProgressBar progress;
		public dfSprite		progressBack;
		public dfPanel		server;
		public dfPanel		policy;
		public dfPanel		policyConfirm;
		public dfCheckbox	privacyCheck;
		public dfCheckbox	termsCheck;
		public dfLabel		policyDate;
		public dfLabel		version;
		public dfLabel		description;
		public dfButton		policyButton;
		public dfLabel		tabContinue;
		public dfSprite		limitAge;

		/// <summary>
		/// Set only by GotoLogin; while true, TabToContinue returns to the login scene instead of
		/// character creation or the camp.
		/// </summary>
		bool				login_fail = false;

		/// <summary>
		/// Runs before Start, so these panels are hidden before the first frame, and popup state
		/// and every resource held by ResourcesMgr are cleared before loading begins.
		/// </summary>
		void Awake()
		{
			server.IsVisible = false;
			limitAge.IsVisible = false;
			policy.IsVisible = false;
			policyConfirm.IsVisible = false;
			PopupMgr.Reset();
			ResourcesMgr.UnLoadAll();
		}

		// Use this for initialization
		void Start ()
		{
			// 인터미션 노래 재생
			AudioController.PlayMusic("Intro");

			string language = string.Empty;
			// The saved language is parsed by enum member name, so the stored text must match a
			// GameLanguage name such as "KR" exactly.
			SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language);
			GameLanguage lan = (GameLanguage)Enum.Parse(typeof(GameLanguage), language);

			// Only KR turns on the age-rating sprite; every other language keeps it hidden, as set
			// in Awake.
			switch (lan)
			{
			case GameLanguage.KR:

                    // 19세 이상 관람가 영역 활성화
                    limitAge.IsVisible = true;
                    limitAge.SpriteName = "LimitAge_Google";
			 	break;
			}

			// Starts the asynchronous chain CheckUpdate, then OnCheckUpdate, ServerAuthentication,
			// LoadAllAssetBundle and finally TryLogin.
			CheckUpdate();
		}

		/// <summary>
		/// Target of the tap label. A failed login takes priority; otherwise a character_sn of 0
		/// means no character exists yet, so the creation scene loads, and any other value goes to
		/// the camp.
		/// </summary>
		public void TabToContinue()
		{
			if ( login_fail )
			{
				SceneMgr.Instance.LoadScene( SCENE_ID.Scene_Login );
			}
			else if ( WebController.Instance.character_sn == 0 )
			{
				SceneMgr.Instance.LoadScene( SCENE_ID.Scene_CreateCharacter );
			}
			else
			{
				SceneMgr.Instance.LoadScene( SCENE_ID.Scene_Camp );
			}
		}

		/// <summary>
		/// Leaves the screen in the same finished state as OnGetInventory, but with login_fail set,
		/// so the next tap goes back to login.
		/// </summary>
		void GotoLogin()
		{
			login_fail = true;

			progress.IsVisible = false;
			progressBack.IsVisible = false;
			description.IsVisible = false;
			tabContinue.IsVisible = true;
			tabContinue.Text = Util.LocalizedContentsString("OK");
		}

		/// <summary>
		/// Callback for both SNS and device login. The response is not read;
		/// WebController.character_sn decides the path. Without a character the creation scene
		/// loads at once, skipping the tap label. Otherwise the character data request is chained,
		/// followed by the inventory request.
		/// </summary>
		void OnGameLogin<T>(T data)
		{
			description.Text = Util.LocalizedNameString("LOADINGCHARACTER");

			if ( WebController.Instance.character_sn == 0 )
			{
				SceneMgr.Instance.LoadScene( SCENE_ID.Scene_CreateCharacter );
			}
			else
			{
				WebController.Instance.GetMyCharacterData(OnGetMyCharacterData);
			}
		}

		/// <summary>
		/// The response is not inspected; this step only updates the label and issues the inventory
		/// request.
		/// </summary>
		void OnGetMyCharacterData<T>(T data)
		{
			description.Text = Util.LocalizedNameString("LOADINGINVENTORY");
			WebController.Instance.GetInventory(OnGetInventory);
		}

		/// <summary>
		/// Last link of the login chain; it reveals the tap label so TabToContinue can move on.
		/// </summary>
		void OnGetInventory<T>(T data)
		{
			progress.IsVisible = false;
			progressBack.IsVisible = false;
			description.IsVisible = false;
			tabContinue.IsVisible = true;
			tabContinue.Text = Util.LocalizedContentsString("OK");
		}

		//! policy번들 로드후 데이터 벌어드리고 모든 리소스 다운로드 시작 한다.
		IEnumerator LoadPolicyAssetBundle()
		{
			// Service Provider ActiveBundle 체크 및 다운데이트
			yield return StartCoroutine( ResourcesMgr.Initialize() );

			// ResourcesMgr.Initialize must finish before this bundle loads, and the policy object
			// is then fetched from it by asset name.
			string policy_fname = "policy.telrenix";
			yield return ResourcesMgr.LoadAssetBundle( policy_fname );

			UnityEngine.Object policy_bundle = ResourcesMgr.GetAssetBundle( policy_fname, "SystemData_Policy" );
			SystemData_Policy policy = policy_bundle as SystemData_Policy;

			int save_policy = 0;
			// The saved tag holds the index of the last accepted policy. The panel shows when
			// nothing is saved or the saved index is lower than data[0].Index. For example, saved
			// 3 against bundle 4 shows the panel, while saved 4 goes straight to loading. Only the
			// first entry is compared.
			if ( SaveDataMgr.LoadApplicationData<int>( "?tag=POLICY", out save_policy ) )
			{
				if ( save_policy < policy.data[0].Index )
				{
					VisiblePolicy();
				}
				else
				{
					StartCoroutine( LoadAllAssetBundle() );
				}
			}
			else
			{
				VisiblePolicy();
			}
		}

		/// <summary>
		/// Both checkbox handlers stay attached until OnEndPolicy removes them.
		/// </summary>
		void VisiblePolicy()
		{
			server.IsVisible = false;
			policy.IsVisible = true;

			// 체크박스가 체크되면 버튼 활성화
			privacyCheck.CheckChanged += OnCheckPolicy;
			termsCheck.CheckChanged += OnCheckPolicy;
		}

		/// <summary>
		/// Recomputes from both boxes rather than from is_check, because either box may have raised
		/// the event.
		/// </summary>
		void OnCheckPolicy(dfControl control, bool is_check)
		{
			if ( privacyCheck.IsChecked && termsCheck.IsChecked )
			{
				policyButton.IsEnabled = true;
			}
			else
			{
				policyButton.IsEnabled = false;
			}
		}

		/// <summary>
		/// Fetches the policy object again by the same bundle and asset names, so it must run
		/// before the unload below. The index is written and persisted first; the confirmation
		/// panel then shows today's date in the local short format.
		/// </summary>
		public void OnConfirmPolicy()
		{
			SystemData_Policy policy_data = ResourcesMgr.GetAssetBundle(
				"policy.telrenix",
				"SystemData_Policy" ) as SystemData_Policy;
			SaveDataMgr.WriteApplicationData<int>( "?tag=POLICY", policy_data.data[0].Index );
			SaveDataMgr.SaveApplicationData();

			ResourcesMgr.UnloadAssetBundle("policy.telrenix");

			policy.IsVisible = false;
			policyConfirm.IsVisible = true;
			policyDate.Text = DateTime.Now.ToShortDateString();
		}

		/// <summary>
		/// Second step after confirmation: starts the data loading and detaches the handlers added
		/// in VisiblePolicy.
		/// </summary>
		public void OnEndPolicy()
		{
			policyConfirm.IsVisible = false;
			StartCoroutine( LoadAllAssetBundle() );

			// 체크박스가 체크되면 버튼 활성화
			privacyCheck.CheckChanged -= OnCheckPolicy;
			termsCheck.CheckChanged -= OnCheckPolicy;
		}

		/// <summary>
		/// Opens the privacy policy page through Application.OpenURL; AccessTerms does the same for
		/// the service terms.
		/// </summary>
		public void PrivacyPolicy()
		{
			Application.OpenURL( "http://www.telrenix.example/main/Personal" );
		}

		public void AccessTerms()
		{
			Application.OpenURL( "http://www.telrenix.example/main/Serviceterms" );
		}

		/// <summary>
		/// When isag is true, the key is registered as the unique client id with
		/// OnServerAuthentication as the callback and 180 passed as the last argument. Otherwise
		/// the callback runs at once with an empty message. Both paths reach LoadAllAssetBundle.
		/// </summary>
		void ServerAuthentication(bool isag, string key)
		{
			// 서버인증
			if ( isag )
				AppGuardUnityManager.Instance.setUniqueClientId( key, new Action<string>( OnServerAuthentication), 180 );
			else
				OnServerAuthentication("");
		}

		/// <summary>
		/// The message is ignored; it only starts the data loading.
		/// </summary>
		void OnServerAuthentication( string msg )
		{
			StartCoroutine( LoadAllAssetBundle() );
		}

		/// <summary>
		/// Each bundle is loaded, consumed into SystemDataMgr and unloaded before the next one, so
		/// only one data bundle is held at a time. IsInitialized is set only after all three are
		/// consumed, and login starts after that.
		/// </summary>
		IEnumerator LoadAllAssetBundle()
		{
			server.IsVisible = false;
			progress.Value = 0.0f;

			// 데이터 번들 로드
			yield return StartCoroutine( ResourcesMgr.Initialize() );

			string data_key = "defaultdata.telrenix";
			yield return ResourcesMgr.LoadAssetBundle( data_key );
			// InitializeDefaultData reads from the bundle that is still loaded, so the unload has
			// to come after it.
			SystemDataMgr.Instance.InitializeDefaultData();
			ResourcesMgr.UnloadAssetBundle(data_key);
			progress.Value = 0.4f;

			// 판매샵 데이터 로드
			string shop_key = "premiumshop.telrenix";
			yield return ResourcesMgr.LoadAssetBundle( shop_key );
			SystemData_PremiumShop premium_shop = ResourcesMgr.GetAssetBundle( shop_key, "SystemData_PremiumShop" ) as SystemData_PremiumShop;
			SystemDataMgr.Instance.PremiumMgr.Initialize(premium_shop.data);
			ResourcesMgr.UnloadAssetBundle(shop_key);
			progress.Value = 0.6f;

			string local = string.Empty;
			GameLanguage language = GameLanguage.EN;
			SaveDataMgr.LoadApplicationData<string>( "?tag=LANGUAGE", out local );
			// The EN initial value is always replaced by the parsed saved language.
			language = (GameLanguage)Enum.Parse(typeof(GameLanguage), local);

			// 뉴타입 데이터 로드
			string local_key = Util.AppendString("localize.", language.ToString().ToLower());
			yield return ResourcesMgr.LoadAssetBundle( local_key );
			SystemData_Localize data = ResourcesMgr.GetAssetBundle( local_key, Util.AppendString("SystemData_Localize_", language.ToString() ) ) as SystemData_Localize;
			SystemDataMgr.Instance.LocalizeMgr.Initialize(data.data);
			ResourcesMgr.UnloadAssetBundle(local_key);
			progress.Value = 1.0f;

			SystemDataMgr.Instance.IsInitialized = true;
			TryLogin();
		}

		/// <summary>
		/// The label is set before any localization data is loaded, which is why the texts are
		/// hard-coded per language; any language without a case falls back to English. The version
		/// comes from the GameCore found in the scene, prefixed with 'v'. The check reply arrives
		/// in OnCheckUpdate.
		/// </summary>
		void CheckUpdate()
		{
			// Data update 텍스트 수정
			string language = "EN";
			SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language);

			switch ( (GameLanguage)Enum.Parse(typeof(GameLanguage), language) )
			{
			case GameLanguage.KR:	description.Text = "업데이트 중"; break;
			case GameLanguage.BR:	description.Text = "Atualizando"; break;
			case GameLanguage.CS:	description.Text = "正在更新"; break;
			case GameLanguage.CT:	description.Text = "更新中"; break;
			case GameLanguage.DE:	description.Text = "Aktualisieren"; break;
			case GameLanguage.ES:	description.Text = "Actualizando"; break;
			case GameLanguage.FR:	description.Text = "Mise à jour"; break;
			case GameLanguage.IT:	description.Text = "Aggiornamento"; break;
			case GameLanguage.JP:	description.Text = "アップデート中"; break;
			case GameLanguage.RU:	description.Text = "Обновление"; break;
			case GameLanguage.TH:	description.Text = "กำลังอัปเดต"; break;
			case GameLanguage.VN:	description.Text = "Đang cập nhật"; break;
			default: 				description.Text = "Updating"; break;
			}

			GameCore core = FindObjectOfType(typeof(GameCore)) as GameCore;
			version.Text = Util.AppendString( 'v', core.bundleversion );

			progress.Value = 0.0f;

			// 체크 버전 에셋번들
			WebController.Instance.CheckUpdate(OnCheckUpdate);
		}

		/// <summary>
		/// file_url must be set on ResourcesMgr before ServerAuthentication leads to any bundle
		/// load.
		/// </summary>
		void OnCheckUpdate<T>(T data)
		{
			Res_CheckVersion result = data as Res_CheckVersion;
			ResourcesMgr.URL = result.file_url;
			ServerAuthentication(result.isag, result.udid);
		}

		public void TryLogin()
		{
			Login();
		}

		/// <summary>
		/// Cancel_SNS counts failed SNS attempts. A connected SNS logs in directly. A saved count
		/// above 0 goes straight to guest device login. A saved count of 0 retries the SNS
		/// connection. No saved count first stores 0 and saves it, then tries SNS.
		/// </summary>
		void Login()
		{
			if ( GameCore.IsSNSConnected() )
			{
				WebController.Instance.LoginUseSNS(OnGameLogin);
			}
			else
			{
				byte is_cancel = 0;

				if ( SaveDataMgr.LoadApplicationData<byte>("?tag=Cancel_SNS", out is_cancel) )
				{
					// 취소를 했거나 연결이 필요가 없으면 guest로 접속 시도
					if ( is_cancel > 0 )
					{
						description.Text = Util.LocalizedNameString("TRYGUESTLOGIN");
						WebController.Instance.LoginUseDevice(OnGameLogin);
					}
					else
					{
						description.Text = Util.LocalizedNameString("TRYGOOGLEPLAYLOGIN");
						GameCore.TryConnectSNS(OnSNSLogin);
					}
				}
				else
				{
					description.Text = Util.LocalizedNameString("TRYGOOGLEPLAYLOGIN");
					SaveDataMgr.WriteApplicationData<int>("?tag=Cancel_SNS", 0);
					SaveDataMgr.SaveApplicationData();
					GameCore.TryConnectSNS(OnSNSLogin);
				}
			}
		}

		/// <summary>
		/// On success the count is reset to 0 and the SNS login runs. On failure a saved count is
		/// raised, for example from 0 to 1, so the next Login goes to guest; the device login then
		/// runs. Both paths persist the data at the end.
		/// </summary>
		void OnSNSLogin(bool res)
		{
			if (res)
			{
				SaveDataMgr.WriteApplicationData<int>("?tag=Cancel_SNS", 0);
				WebController.Instance.LoginUseSNS(OnGameLogin);
			}
			else
			{
				byte is_cancel = 0;
				if ( SaveDataMgr.LoadApplicationData<byte>("?tag=Cancel_SNS", out is_cancel) )
				{
					++is_cancel;
					SaveDataMgr.WriteApplicationData<byte>("?tag=Cancel_SNS", is_cancel);
				}
				description.Text = Util.LocalizedNameString("TRYGUESTLOGIN");

				WebController.Instance.LoginUseDevice(OnGameLogin);
			}
			SaveDataMgr.SaveApplicationData();
		}
	}
}
