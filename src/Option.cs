/*
 * Runs the options screen. Init loads the current settings from GameCore and saved application
 * data into the sliders and checkboxes, and keeps the starting graphics, resolution, texture and
 * language values. While the screen is open, the volume sliders take effect at once, and a
 * language pick is only held in selected_language. Clear writes the widget values back and saves
 * them; if a quality level or the language differs from its starting value, it offers a restart
 * popup that leads through OnApply and a fade to OnRestart. Push consent and language changes go
 * to the server, and the local consent flags change only when its callback returns.
 */
namespace Ire
{
using System;
using Debug = UnityEngine.Debug;
using UnityEngine;
using TheNextFlow.UnityPlugins;

	public class Option : Section
	{
		public dfSlider bgm;				
		public dfSlider etc;
		public dfSlider graphics_level;
		public dfControl resolution_group;
		public dfSlider resolution_level;
		public dfControl texture_group;
		public dfSlider texture_level;

		public DeviceLink link;

		public dfControl nightControl;
		public dfCheckbox allPush;
		public dfCheckbox nightPush;

		public dfCheckbox useVibrate;
		public dfCheckbox useTargeting;
		public dfCheckbox stickLock;

		public dfButton button_coupon;
		public dfPanel panel_coupon;
		public dfTextbox[] artextbox_coupon;

		public dfLabel version;

		private GameLanguage org_language;
		private GameLanguage selected_language;

		private GameCore.GraphicsLevel org_graphics;
		private GameCore.ResolutionLevel org_resolution;
		private GameCore.TextureLevel org_texture;

		private bool changed;

		protected override void Init()
		{
			bgm.Value = GameCore.BGMVolume;
			etc.Value = GameCore.ETCVolume;

			org_graphics = GameCore.Graphics_Level;
			org_resolution = GameCore.Resolution_Level;
			org_texture = GameCore.Texture_Level; 
			
			// These ranges match the enum values, because Init and Clear cast between slider
			// floats and the GraphicsLevel, ResolutionLevel and TextureLevel enums directly.
			graphics_level.MinValue = 0;
			graphics_level.MaxValue = 3;
			graphics_level.Value = (float) org_graphics;

			resolution_level.MinValue = 0;
			resolution_level.MaxValue = 2;
			resolution_level.Value = (float) org_resolution;

 			texture_level.MinValue = 0;
			texture_level.MaxValue = 2;
			texture_level.Value = (float) org_texture;

			bgm.ValueChanged += BGMChanged;
			etc.ValueChanged += EffectChanged;

			useVibrate.IsChecked = GameCore.UseVibrate;

			useTargeting.IsChecked = GameCore.UseTargeting;

			stickLock.IsChecked = GameCore.StickLock;

			string language = string.Empty;
			SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language);
			// Enum.Parse throws if the saved string is not a GameLanguage name. Both fields start
			// equal, so Clear sees a language change only after ChangeLanguage records a different
			// value.
			this.selected_language = this.org_language = (GameLanguage) Enum.Parse(typeof(GameLanguage), language);


			var core = GameObject.FindObjectOfType<GameCore>();
			version.Text = Util.AppendString('v', core.bundleversion);

			// Only KR shows the night push control and the coupon button, and only KR loads the
			// night push checkbox from the player's consent data.
			if(org_language == GameLanguage.KR)
			{
				nightControl.IsVisible = true;

				button_coupon.IsVisible = true;

				allPush.IsChecked = Player.Instance.PushAgree.push_all;
				nightPush.IsChecked = Player.Instance.PushAgree.push_night;
			}
			else
			{
				nightControl.IsVisible = false;

				button_coupon.IsVisible = false;

				allPush.IsChecked = Player.Instance.PushAgree.push_all;
			}

			link.Init();

			for(int i=0; i<artextbox_coupon.Length; ++i)
			{
				artextbox_coupon[i].TextSubmitted += OnSubmittedCoupon;
				artextbox_coupon[i].TextChanged += OnChangedCoupon;
			}
		}

		void OnPickerOpen(bool is_ok)
		{
			if (is_ok)
			{
				DateTime today = DateTime.Today;
				AndroidNativePopups.OpenDatePickerDialog(today.Year, today.Month, today.Day, OnPickerClosed);
			}
		}

		void OnPickerClosed(int year, int month, int day)
		{
		}

		/// <summary>
		/// Runs only when the restart popup is confirmed. It clears the expedition and world boss
		/// managers, then fades to black from 0 to 1 and calls OnRestart when the fade ends.
		/// </summary>
		void OnApply(bool is_ok)
		{
			if(is_ok)
			{
				SystemDataMgr.Instance.ExpeditionMgr.Clear();
				SystemDataMgr.Instance.WorldBossMgr.Clear();
				StartCoroutine(CampMgr.Instance.FadeOut(0, 1, Color.black, OnRestart));
			}
		}

		protected override void Clear()
		{
			// The slider float is cast straight to the enum. For example, a graphics slider at 2
			// becomes level 2; if org_graphics was 1, changed is set and byte 2 is saved under the
			// graphics key.
			GameCore.Graphics_Level = (GameCore.GraphicsLevel) graphics_level.Value;
			if(org_graphics != GameCore.Graphics_Level)
			{
				changed = true;
				SaveDataMgr.WriteApplicationData<byte>("?tag=GRAPHICSLEVEL", (byte) GameCore.Graphics_Level);
			}
			GameCore.Resolution_Level = (GameCore.ResolutionLevel) resolution_level.Value;
			if(org_resolution != GameCore.Resolution_Level)
			{
				changed = true;
				SaveDataMgr.WriteApplicationData<byte>("?tag=RESOLUTIONLEVEL", (byte) GameCore.Resolution_Level);
			}
			GameCore.Texture_Level = (GameCore.TextureLevel) texture_level.Value;
			if(org_texture != GameCore.Texture_Level)
			{
				changed = true;
				SaveDataMgr.WriteApplicationData<byte>("?tag=TEXTURELEVEL", (byte) GameCore.Texture_Level);
			}

			// A language change is saved as the enum name, so Init and the link methods can parse
			// it back later.
			if(org_language != selected_language)
			{
				changed = true;
				SaveDataMgr.WriteApplicationData<string>("?tag=LANGUAGE", selected_language.ToString());
				GameCore.SendOneSignalTags();
			}

			GameCore.BGMVolume = bgm.Value;
			GameCore.ETCVolume = etc.Value;

			GameCore.UseVibrate = useVibrate.IsChecked;

			GameCore.UseTargeting = useTargeting.IsChecked;

			GameCore.StickLock = stickLock.IsChecked;
		
			// All keys must be persisted here, because OnRestart reads the resolution and texture
			// values back from saved data rather than from this object.
			SaveDataMgr.SaveApplicationData();

			// The popup appears only when a quality level or the language changed; volume and
			// toggle settings need no restart.
			if(changed)
			{
				var popup = PopupMgr.AddPopup(PopupType.TWO, OnApply);
				var localize = SystemDataMgr.Instance.LocalizeMgr.Find("APPLYNOW");
				popup.SetData(localize.Name, localize.Contents);
			}

			// The server is called if either push checkbox or the language differs.
			// Player.Instance.PushAgree is not touched here but only in OnPushAgree once the
			// request returns.
			if(allPush.IsChecked != Player.Instance.PushAgree.push_all || 
				nightPush.IsChecked != Player.Instance.PushAgree.push_night || 
				org_language != selected_language
				)
			{
				WebController.Instance.OptionControl(selected_language, allPush.IsChecked, nightPush.IsChecked, OnPushAgree<object>);
			}

			link.Clear();
			base.Clear();
		}

		/// <summary>
		/// The response data is ignored; the current checkbox states are copied into the player's
		/// consent flags and the push tags are sent again.
		/// </summary>
		void OnPushAgree<T>(T data)
		{
			Player.Instance.PushAgree.push_all = allPush.IsChecked;
			Player.Instance.PushAgree.push_night = nightPush.IsChecked;
			GameCore.SendOneSignalTags();
		}

		/// <summary>
		/// Gives a live preview by writing the bgmVolume field and reapplying the volume. Clear
		/// later stores the final slider value through BGMVolume.
		/// </summary>
		void BGMChanged(object control, float value)
		{
			GameCore.bgmVolume = value;
			Util.SetVolume();
		}

		void EffectChanged(object control, float value)
		{
			GameCore.etcVolume = value;
			Util.SetVolume();
		}

		public void FocusLanguage(dfControl control, GameLanguage language)
		{
			if(Equals(language, selected_language))			
				control.Focus();			
			else
				control.Unfocus();
		}

		/// <summary>
		/// Picking the language that is already selected does nothing. A different one is recorded
		/// and the section is closed.
		/// </summary>
		public void ChangeLanguage(GameLanguage language)
		{
			if(selected_language != language)
			{
				selected_language = language;
				CampMgr.Instance.CloseSection();
			}				
		}

		/// <summary>
		/// Each quality setting is applied only if its key loads, so a missing key leaves that
		/// setting as it is before the font is reset and the camp restarts.
		/// </summary>
		void OnRestart()
		{		
			byte set_resolution;
			if(SaveDataMgr.LoadApplicationData<byte>("?tag=RESOLUTIONLEVEL", out set_resolution))
			{
				GameCore.SetResolution((GameCore.ResolutionLevel) set_resolution);
			}

			byte set_texture;
			if(SaveDataMgr.LoadApplicationData<byte>("?tag=TEXTURELEVEL", out set_texture))
			{
				GameCore.SetTextureQuality((GameCore.TextureLevel) set_texture);
			}
			GameCore.SetFont();
			CampMgr.Instance.Restart();
		}

		/// <summary>
		/// Reads the saved language, not selected_language, so an unsaved language pick does not
		/// change which page opens; a bad saved value makes Enum.Parse throw.
		/// </summary>
		public void PrivacyPolicy()
		{
			string language_temp = string.Empty;
			SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language_temp);
			GameLanguage language = (GameLanguage) Enum.Parse(typeof(GameLanguage), language_temp);

			if(language == GameLanguage.KR)
			{
				Application.OpenURL("http://www.publisher.example/main/Personal");
			}
			else
			{
				Application.OpenURL("http://www.publisher.example/main/privacypolicy");
			}
		}

		public void AccessTerms()
		{
			string language_temp = string.Empty;
			SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language_temp);
			GameLanguage language = (GameLanguage) Enum.Parse(typeof(GameLanguage), language_temp);

			if(language == GameLanguage.KR)
			{
				Application.OpenURL("http://www.publisher.example/main/Serviceterms");
			}
			else
			{
				Application.OpenURL("http://www.publisher.example/main/termsofservice");
			}
		}

		public void OpenCouponCode()
		{
			string language_temp = string.Empty;
			SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out language_temp);
			GameLanguage language = (GameLanguage) Enum.Parse(typeof(GameLanguage), language_temp);

			if(language == GameLanguage.KR)
			{
				Application.OpenURL("http://www.game.example/event/event.php");
			}
			else
				Application.OpenURL("http://www.game.example/event/event.php");
		}

		/// <summary>
		/// Empties every coupon textbox and hides the panel only if one is assigned.
		/// </summary>
		public void CloseCouponCode()
		{
			for(int i=0; i<artextbox_coupon.Length; ++i)
			{
				artextbox_coupon[i].Text = string.Empty;
			}

			if(panel_coupon != null)
				panel_coupon.IsVisible = false;
		}

		public void SuccessCouponCode()
		{
			CloseCouponCode();
		}

		/// <summary>
		/// Puts each coupon segment in upper case when it is submitted.
		/// </summary>
		void OnSubmittedCoupon(dfControl control, string text)
		{
			dfTextbox editControl = control as dfTextbox;
			if(editControl != null)
			{
				editControl.Text = text.ToUpper();
			}
		}

		/// <summary>
		/// Acts once a segment has at least four characters. For example, "ABCDE" is cut by
		/// Remove(4, 1) to "ABCD", then submitted and unfocused; exactly four characters are
		/// submitted without trimming.
		/// </summary>
		void OnChangedCoupon(dfControl control, string text)
		{
			dfTextbox editControl = control as dfTextbox;
			if(editControl != null && editControl.Text.Length > 3)
			{
				if(editControl.Text.Length > 4)
					editControl.Text = editControl.Text.Remove(4, editControl.Text.Length-4);

				editControl.OnSubmit();
				editControl.Unfocus();
			}
		}
	}
}
