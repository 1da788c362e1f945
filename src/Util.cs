/*
 * Static helpers used across the game client for text building and formatting, localized lookups
 * that fall back to the key, time and number display, item grade and slot mapping, UI markup and
 * control cleanup, word filtering, device queries, quest lookups, ground and navmesh probes,
 * damage label styling, and turning objects into bytes and back. Many formatters go through
 * AppendString's one reused builder and through the localize table, so that table must be loaded
 * before the time and plunder texts are built. Besides that builder, the only cached state is the
 * game manager found in the scene. ObjectToByteArray and ByteArrayToObject work as a pair: the
 * reader needs the type name the writer stores next to the data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 공용 유틸리티
	/// </summary>
	public static class Util
	{
		#region String
		// 공용 StringBuilder (쓰고 나서 비워둘 것)
		public static StringBuilder sb = new StringBuilder();

		// AppendString 전용
		private static StringBuilder append = new StringBuilder();

		/// <summary>
		/// 인자들을 이어붙인 문자열
		/// </summary>
		public static string AppendString(params object[] args)
		{
			// The builder is shared by every call, so it is cleared first. Nested calls such as
			// AppendString("0.", new string('#', 2)) inside another helper still work, because
			// arguments are evaluated before the outer call resets the builder. The returned
			// string is a fresh copy, so the next call cannot change it.
			append.Length = 0;
			// A null array or null elements add nothing: AppendString("+", null, 3) gives "+3",
			// and AppendString(null) gives an empty string.
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
				{
					if (args[i] != null)
						append.Append(args[i]);
				}
			}
			return append.ToString();
		}

		/// <summary>
		/// string.Format 의 다른 모양: "{0}개".With(3)
		/// </summary>
		public static string With(this string format, params object[] args)
		{
			// The args array goes straight to string.Format. "{0}/{1}".With(1, 2) gives "1/2", and
			// a placeholder with no matching argument throws a FormatException.
			return string.Format(format, args);
		}
		#endregion

		#region Localize
		/// <summary>
		/// 로컬라이즈 이름 (키가 없으면 키)
		/// </summary>
		public static string LocalizedNameString(string key)
		{
			// Find may return null for an unknown key, and a found row may lack the field. Both
			// cases return the key itself, so a missing "DAY" entry shows as "DAY" and is not
			// blank.
			SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find(key);
			return (data != null && data.Name != null) ? data.Name : key;
		}

		/// <summary>
		/// 로컬라이즈 내용 (키가 없으면 키)
		/// </summary>
		public static string LocalizedContentsString(string key)
		{
			// Same fallback rule as the name lookup, but it reads the contents field of the row.
			SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find(key);
			return (data != null && data.Contents != null) ? data.Contents : key;
		}

		/// <summary>
		/// 로컬라이즈 툴팁 (키가 없으면 키)
		/// </summary>
		public static string LocalizedTooltipString(string key)
		{
			// Same fallback rule, reading the tooltip field.
			SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find(key);
			return (data != null && data.Tooltip != null) ? data.Tooltip : key;
		}
		#endregion

		#region Number
		/// <summary>
		/// 세자리마다 콤마를 찍은 숫자
		/// </summary>
		public static string ConvertNumberForm(this int value)
		{
			// The invariant culture fixes the separator to a comma on every device locale. For
			// example, 1234567 gives "1,234,567" and -1234 gives "-1,234".
			return value.ToString("#,##0", CultureInfo.InvariantCulture);
		}

		public static string ConvertNumberForm(this long value)
		{
			return value.ToString("#,##0", CultureInfo.InvariantCulture);
		}

		public static string ConvertNumberForm(this float value)
		{
			// The format has no decimal places, so fractions are rounded away and not shown.
			return value.ToString("#,##0", CultureInfo.InvariantCulture);
		}

		public static string ConvertNumberForm(this double value)
		{
			return value.ToString("#,##0", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// float 오차를 걷어낸 표시용 숫자 (소수점 digits 자리까지, 뒤의 0은 뺀다)
		/// </summary>
		public static string ReviseFloatError(this float value, int digits = 1)
		{
			// The value is widened to double and rounded half away from zero, which removes float
			// noise such as 2.2999999. With digits 1, 1.25f rounds to 1.3. The rounding precision
			// is clamped to 0..7, but the display format below uses digits as given.
			double revised = Math.Round((double)value, Mathf.Clamp(digits, 0, 7), MidpointRounding.AwayFromZero);
			// "#" places drop trailing zeros. With digits 2, the format is "0.##", so 2.0 shows as
			// "2" and 2.5 shows as "2.5". With digits 0 or less, the format is "0", which gives
			// whole numbers only.
			string format = digits > 0 ? AppendString("0.", new string('#', digits)) : "0";
			return revised.ToString(format, CultureInfo.InvariantCulture);
		}

		public static string ReviseFloatError(this int value, int digits = 1)
		{
			return ReviseFloatError((float)value, digits);
		}

		/// <summary>
		/// 확률 체크 (만분율: 10000 = 100%)
		/// </summary>
		public static bool CheckProbability(float probability)
		{
			// The probability is in units of 1/10000. For example, 2500 succeeds when the roll
			// falls below 2500, about 25% of the time, and a value of 0 or less never succeeds.
			return UnityEngine.Random.Range(0f, 10000f) < probability;
		}
		#endregion

		#region Time
		public static TimeSpan ConvertSecToTimeSpan(double sec)
		{
			// Negative seconds are clamped to zero, so every display helper built on this never
			// shows a negative time.
			return TimeSpan.FromSeconds(Math.Max(0.0, sec));
		}

		/// <summary>
		/// 시:분:초 (00:00:00)
		/// </summary>
		public static string ConvertDetailTimeString(double sec)
		{
			TimeSpan span = ConvertSecToTimeSpan(sec);
			// TotalHours is used so hours go past 24 rather than wrapping. For example, 90000
			// seconds gives "25:00:00".
			return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
		}

		/// <summary>
		/// 필요한 단위만 남긴 남은 시간 (1일 이상: "n일 00:00:00", 1시간 이상: "00:00:00", 그 외: "00:00")
		/// </summary>
		public static string ConvertDetailCutTimeString(double sec)
		{
			return ConvertDetailCutTimeString(ConvertSecToTimeSpan(sec));
		}

		public static string ConvertDetailCutTimeString(TimeSpan span)
		{
			// Only the TimeSpan overload can receive a negative span directly, so it clamps again
			// here.
			if (span < TimeSpan.Zero)
				span = TimeSpan.Zero;
			// The day count is followed by the localized "DAY" word. For example, 90061 seconds is
			// 1 day, 1 hour, 1 minute and 1 second, which gives "1" + DAY + " 01:01:01".
			if (span.Days > 0)
				return string.Format("{0}{1} {2:00}:{3:00}:{4:00}", span.Days, LocalizedNameString("DAY"), span.Hours, span.Minutes, span.Seconds);
			if (span.Hours > 0)
				return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
			// Under an hour only minutes and seconds are shown. For example, 125 seconds gives
			// "02:05".
			return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
		}

		/// <summary>
		/// 분:초 (00:00)
		/// </summary>
		public static string ConvertSimpleTimeString(double sec)
		{
			TimeSpan span = ConvertSecToTimeSpan(sec);
			// TotalMinutes is used so minutes go past 59. For example, 3725 seconds gives "62:05".
			return string.Format("{0:00}:{1:00}", (int)span.TotalMinutes, span.Seconds);
		}

		/// <summary>
		/// 지난 시간 (가장 큰 단위 하나: "3 일")
		/// </summary>
		public static string ConvertTimesAgoString(TimeSpan span)
		{
			// Past and future spans currently share the same largest-unit text.
			return ConvertLargestUnit(span);
		}

		/// <summary>
		/// 남은 시간 (가장 큰 단위 하나: "3 시간")
		/// </summary>
		public static string ConvertTimesAfterString(TimeSpan span)
		{
			return ConvertLargestUnit(span);
		}

		private static string ConvertLargestUnit(TimeSpan span)
		{
			if (span < TimeSpan.Zero)
				span = TimeSpan.Zero;

			// The checks go from days down to seconds, and the first nonzero unit wins. For
			// example, 3 days 5 hours gives "3 " + DAY, and a zero or negative span gives "0 " +
			// SECOND.
			if (span.Days > 0)
				return AppendString(span.Days, ' ', LocalizedNameString("DAY"));
			if (span.Hours > 0)
				return AppendString(span.Hours, ' ', LocalizedNameString("HOUR"));
			if (span.Minutes > 0)
				return AppendString(span.Minutes, ' ', LocalizedNameString("MINUTE"));
			return AppendString(span.Seconds, ' ', LocalizedNameString("SECOND"));
		}
		#endregion

		#region Markup (Daikon Forge)
		/// <summary>
		/// 색 마크업 서식: string.Format(ColorMarkup(color), text)
		/// </summary>
		public static string ColorMarkup(Color32 color)
		{
			// The doubled braces leave a literal "{0}" in the result, so it can be used as a
			// format string. The color (255, 235, 4) gives "[color #FFEB04]{0}[/color]", and alpha
			// is ignored.
			return string.Format("[color #{0:X2}{1:X2}{2:X2}]{{0}}[/color]", color.r, color.g, color.b);
		}

		/// <summary>
		/// 라벨 안의 스프라이트 마크업
		/// </summary>
		public static string SpriteMarkup(string sprite_name)
		{
			// The sprite name is wrapped in quotes inside the tag, for example [sprite
			// "Icon_Gold"].
			return AppendString("[sprite \"", sprite_name, "\"]");
		}
		#endregion

		#region Item
		// 등급별 이름, 색 (1부터)
		private static readonly string[] gradeNames = { "D", "C", "B", "A", "S", "S+", "SS", "SSS" };
		private static readonly Color32[] gradeColors =
		{
			new Color32(255, 255, 255, 255),	// D
			new Color32(102, 204, 51, 255),		// C
			new Color32(51, 153, 255, 255),		// B
			new Color32(178, 102, 255, 255),	// A
			new Color32(255, 153, 0, 255),		// S
			new Color32(255, 51, 51, 255),		// S+
			new Color32(255, 215, 0, 255),		// SS
			new Color32(0, 255, 204, 255),		// SSS
		};

		public static Color32 GetItemGradeColor(int grade)
		{
			// Grades are 1-based and clamped into the table, so grade 0 or below shows the first
			// entry and anything above 8 shows the last. The color and name tables must keep the
			// same order and length.
			return gradeColors[Mathf.Clamp(grade, 1, gradeColors.Length) - 1];
		}

		/// <summary>
		/// 등급 문자 (초월 단계가 있으면 뒤에 붙인다)
		/// </summary>
		public static string GetItemGradeString(int grade, int transcendence_level = 0)
		{
			// The grade is clamped in the same way as the colors. For example,
			// GetItemGradeString(5, 2) gives "S (2)", and GetItemGradeString(12) gives "SSS".
			string name = gradeNames[Mathf.Clamp(grade, 1, gradeNames.Length) - 1];
			if (transcendence_level > 0)
				return AppendString(name, " (", transcendence_level, ')');
			return name;
		}

		/// <summary>
		/// 강화 단계 ("+3", 0이면 빈 문자열)
		/// </summary>
		public static string GetItemGradeStep(int step)
		{
			// For example, step 3 gives "+3", and zero or a negative step gives an empty string.
			return step > 0 ? AppendString('+', step) : string.Empty;
		}

		/// <summary>
		/// 희귀도별 아이콘 테두리 스프라이트
		/// </summary>
		public static string GetItemRarityFrame(string rarity)
		{
			// A missing rarity falls back to the Normal frame. For example, "Epic" gives
			// "Icon_Frame_Epic".
			return AppendString("Icon_Frame_", string.IsNullOrEmpty(rarity) ? "Normal" : rarity);
		}

		/// <summary>
		/// 아이템 타입이 장착되는 슬롯
		/// </summary>
		public static EquipSlot GetEquipSlot(this ItemType type)
		{
			// The explicit matches run before the range test below, so any type listed here wins
			// even if its enum value lies in the weapon range.
			if (type == ItemType.Head) return EquipSlot.Head;
			if (type == ItemType.Upper) return EquipSlot.Upper;
			if (type == ItemType.Lower) return EquipSlot.Lower;
			if (type == ItemType.Gloves) return EquipSlot.Gloves;
			if (type == ItemType.Boots) return EquipSlot.Boots;
			if (type == ItemType.Cape) return EquipSlot.Cape;
			if (type == ItemType.TYPE_ACCESSORY_BRACELET) return EquipSlot.Bracelet;
			if (type == ItemType.TYPE_ACCESSORY_EARRING) return EquipSlot.Earring;
			if (type == ItemType.TYPE_ACCESSORY_NECKLACE) return EquipSlot.Necklace;

			// 무기 타입은 방어구 타입보다 앞에 있다
			if (type > ItemType.None && type < ItemType.Upper)
				return EquipSlot.Weapons;

			// Types that match nothing, including None, cannot be equipped.
			return EquipSlot.None;
		}

		/// <summary>
		/// 요청에 싣는 아이템 정보
		/// </summary>
		public static ItemData ToItemData(InventoryData inven)
		{
			// Only the inventory serial, item index and count are copied into the request object.
			ItemData data = new ItemData();
			data.inven_sn = inven.inven_sn;
			data.item_index = inven.item_index;
			data.item_count = inven.item_count;
			return data;
		}

		/// <summary>
		/// 초월 재료로 싣는 아이템 정보
		/// </summary>
		public static ItemData_Transcendence ToItemData_Tr(InventoryData inven)
		{
			// The same three fields as ToItemData, but the result has the transcendence request
			// type.
			ItemData_Transcendence data = new ItemData_Transcendence();
			data.inven_sn = inven.inven_sn;
			data.item_index = inven.item_index;
			data.item_count = inven.item_count;
			return data;
		}
		#endregion

		#region Guild, League, Plunder
		/// <summary>
		/// 길드 문장 번호의 스프라이트 이름
		/// </summary>
		public static string GetGuildEmblem(int emblem)
		{
			// The number is padded to at least two digits. For example, 7 gives
			// "Icon_Guild_Emblem_07", and 123 gives "Icon_Guild_Emblem_123".
			return string.Format("{0}{1:00}", GUILD_EMBLEM, emblem);
		}

		/// <summary>
		/// 길드 문장 스프라이트 이름의 문장 번호
		/// </summary>
		public static int GetGuildEmblem(string sprite_name)
		{
			// This is the reverse of the int overload: "Icon_Guild_Emblem_07" gives 7. An empty
			// name, a different prefix or a suffix that is not a number gives 0, because TryParse
			// sets the out value to 0 on failure.
			int emblem = 0;
			if (string.IsNullOrEmpty(sprite_name) == false && sprite_name.StartsWith(GUILD_EMBLEM))
				int.TryParse(sprite_name.Substring(GUILD_EMBLEM.Length), out emblem);
			return emblem;
		}

		private const string GUILD_EMBLEM = "Icon_Guild_Emblem_";

		public static string LeagueIcon(SalvationLeagueType league)
		{
			// The enum value's name is appended to the icon prefix.
			return AppendString("Icon_League_", league);
		}

		/// <summary>
		/// 약탈 메시지 (선택한 번호)
		/// </summary>
		public static string GetPlunderMessage(int message)
		{
			// The chosen number becomes the key. For example, 3 gives "PLUNDERMESSAGE3", and a
			// missing entry shows that key.
			return LocalizedContentsString(AppendString("PLUNDERMESSAGE", message));
		}
		#endregion

		#region UI
		/// <summary>
		/// 자식 컨트롤을 모두 떼어내고 지운다
		/// </summary>
		public static void AllRemoveChildControl(dfControl parent)
		{
			if (parent == null)
				return;

			IList<dfControl> controls = parent.Controls;
			// The walk runs from the last index down to the first. If RemoveControl shrinks this
			// same list, the children not yet visited keep their indices.
			for (int i = controls.Count - 1; i >= 0; i--)
			{
				dfControl child = controls[i];
				parent.RemoveControl(child);
				// The control is detached from its parent before its object is destroyed. The
				// destroy takes effect at the end of the frame, per Unity's rules.
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// 파티클 프리팹을 생성해서 재생한다 (parent가 있으면 그 아래 붙인다)
		/// </summary>
		public static GameObject PlayParticle(string path, Transform parent = null)
		{
			// Returns null when the resource is missing or is not a GameObject, and nothing is
			// instantiated in that case.
			GameObject prefab = ResourcesMgr.LoadResource(path) as GameObject;
			if (prefab == null)
				return null;

			GameObject particle = UnityEngine.Object.Instantiate(prefab) as GameObject;
			if (parent != null)
			{
				Transform tr = particle.transform;
				tr.parent = parent;
				tr.localPosition = Vector3.zero;
				tr.localRotation = Quaternion.identity;
				// When attached, the particle is zeroed to the parent's origin and takes the
				// parent's layer, so it is drawn by the same camera culling as its parent.
				particle.layer = parent.gameObject.layer;
			}
			// The instance is activated explicitly in case the prefab was saved inactive.
			particle.SetActive(true);
			return particle;
		}

		/// <summary>
		/// 모바일 입력창으로 문자열을 받는다
		/// </summary>
		public static IEnumerator GetInputString(string text, bool multiline, Action<string> on_submit)
		{
			// This is a coroutine, so it does nothing unless a MonoBehaviour starts it with
			// StartCoroutine.
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, multiline);
			// The loop waits one frame at a time until the keyboard is done or canceled.
			while (keyboard != null && keyboard.done == false && keyboard.wasCanceled == false)
				yield return null;

			// The callback runs only on submit. A cancel, a null keyboard or a null callback ends
			// without any call.
			if (keyboard != null && keyboard.wasCanceled == false && on_submit != null)
				on_submit(keyboard.text);
		}

		/// <summary>
		/// 옵션의 볼륨을 적용한다
		/// </summary>
		public static void SetVolume()
		{
			// Reads the current option values, so call it after they change for the new volume to
			// take effect.
			AudioController.SetCategoryVolume("BGM", GameCore.BGMVolume);
			AudioController.SetCategoryVolume("ETC", GameCore.ETCVolume);
		}
		#endregion

		#region Text filter
		// 금칙어
		private static readonly string[] badWords =
		{
			"fuck", "shit", "bitch", "asshole", "cunt", "nigger", "faggot",
			"씨발", "시발", "병신", "개새끼", "좆", "지랄",
		};

		// 이름으로 쓸 수 없는 단어 (운영자 사칭)
		private static readonly string[] blockNames = { "admin", "gm", "운영자", "관리자" };

		/// <summary>
		/// 쓸 수 없는 문장인지 (이름이면 글자/숫자만, 운영자 사칭 금지)
		/// </summary>
		public static bool IsBlockText(bool is_name, string text)
		{
			// An empty text is blocked as a name but allowed as chat.
			if (string.IsNullOrEmpty(text))
				return is_name;

			// The lowercased copy is only for word matching. The character check below uses the
			// original text.
			string lower = text.ToLowerInvariant();
			for (int i = 0; i < badWords.Length; i++)
			{
				if (lower.Contains(badWords[i]))
					return true;
			}

			if (is_name)
			{
				// A name may hold only letters and digits. For example, "Hero_1" is blocked by its
				// underscore.
				for (int i = 0; i < text.Length; i++)
				{
					if (char.IsLetterOrDigit(text[i]) == false)
						return true;
				}
				// A name is matched by substring, so "GMaster" is blocked because it contains
				// "gm".
				for (int i = 0; i < blockNames.Length; i++)
				{
					if (lower.Contains(blockNames[i]))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 금칙어를 *로 가린다
		/// </summary>
		public static string ReplaceBadWords(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			for (int i = 0; i < badWords.Length; i++)
			{
				string word = badWords[i];
				// The search ignores case, and each hit is replaced by the same number of
				// asterisks. This keeps the text length and the later indices unchanged, and the
				// next search starts after the masked word.
				int index = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
				while (index >= 0)
				{
					text = AppendString(text.Substring(0, index), new string('*', word.Length), text.Substring(index + word.Length));
					index = text.IndexOf(word, index + word.Length, StringComparison.OrdinalIgnoreCase);
				}
			}
			return text;
		}
		#endregion

		#region Device
		/// <summary>
		/// Only two kinds are distinguished, and the choice rests on the screen's aspect ratio
		/// alone.
		/// </summary>
		public enum DeviceType
		{
			Phone,
			Tablet,
		}

		/// <summary>
		/// 화면 비율로 보는 기기 종류 (4:3 ~ 16:10 은 태블릿)
		/// </summary>
		public static DeviceType GetDeviceType()
		{
			// Taking the longer and shorter sides makes the ratio the same in portrait and
			// landscape.
			float w = Mathf.Max(Screen.width, Screen.height);
			float h = Mathf.Min(Screen.width, Screen.height);
			if (h <= 0f)
				return DeviceType.Phone;
			// For example, 2048x1536 has a ratio of 1.33, which is Tablet, and 1280x800 has 1.6,
			// also Tablet. 1920x1080 has 1.78, which is Phone. A zero side returns Phone before
			// any division.
			return (w / h) < 1.7f ? DeviceType.Tablet : DeviceType.Phone;
		}

		/// <summary>
		/// 기기 고유 아이디 (처음 만든 값을 기기 설정에 남겨 계속 쓴다)
		/// </summary>
		public static string GetAndroid_UID()
		{
			string uid = null;
			if (SaveDataMgr.LoadApplicationData<string>("?tag=ANDROID_UID", out uid) == false || string.IsNullOrEmpty(uid))
			{
				// The "N" format gives 32 hex digits with no dashes, and the first 16 are kept.
				// The value is written and saved at once, so later calls load the same ID.
				uid = Guid.NewGuid().ToString("N").Substring(0, 16);
				SaveDataMgr.WriteApplicationData<string>("?tag=ANDROID_UID", uid);
				SaveDataMgr.SaveApplicationData();
			}
			return uid;
		}

		public static string GetDevice_UID()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public static bool IsJailbreak()
		{
			return false;
		}

		/// <summary>
		/// 진동 (UseVibrate 옵션이 켜져 있을 때)
		/// </summary>
		public static IEnumerator StartVibrate(float delay, float interval, int count)
		{
			// The delay applies once, before the first buzz.
			if (delay > 0f)
				yield return new WaitForSeconds(delay);

			for (int i = 0; i < count; i++)
			{
				if (GameCore.UseVibrate)
					Handheld.Vibrate();
				// Waits come only between buzzes, never after the last one. For example, delay
				// 0.5, interval 0.2 and count 3 buzz at about 0.5, 0.7 and 0.9 seconds. When
				// UseVibrate is off, the waits still run but nothing buzzes.
				if (i + 1 < count)
					yield return new WaitForSeconds(interval);
			}
		}

		/// <summary>
		/// 통화 기호 (모르는 통화는 코드)
		/// </summary>
		public static string GetCurrencySymbol(string currency_code)
		{
			switch (currency_code)
			{
				case "KRW": return "₩";
				case "USD": return "$";
				case "JPY": return "¥";
				case "CNY": return "¥";
				case "EUR": return "€";
				case "GBP": return "£";
				case "TWD": return "NT$";
				case "HKD": return "HK$";
				case "THB": return "฿";
				case "VND": return "₫";
				case "BRL": return "R$";
				case "RUB": return "₽";
			}
			// An unknown code gets a trailing space so an amount can follow it, for example "CAD
			// ".
			return AppendString(currency_code, ' ');
		}
		#endregion

		#region Game
		private static GameMgr gameMgr = null;

		/// <summary>
		/// 현재 씬의 게임 매니저
		/// </summary>
		public static GameMgr GetGameManager()
		{
			// The manager is cached after the first search. A destroyed Unity object compares
			// equal to null, so after a scene change the next call searches again.
			if (gameMgr == null)
				gameMgr = UnityEngine.Object.FindObjectOfType(typeof(GameMgr)) as GameMgr;
			return gameMgr;
		}

		/// <summary>
		/// 퀘스트를 그 난이도 이상 클리어했는지 (선행 퀘스트 0은 클리어)
		/// </summary>
		public static bool IsClearedQuest(int index, int level)
		{
			// Index 0 means no prerequisite quest, so it counts as cleared.
			if (index == 0)
				return true;

			Dictionary<int, int> clear_quests = null;
			if (SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out clear_quests) == false)
				return false;

			int cleared = 0;
			// The saved dictionary maps a quest index to a stored level. For example, with {101:
			// 2} stored, (101, 2) and (101, 1) are true, while (101, 3) is false.
			return clear_quests.TryGetValue(index, out cleared) && cleared >= level;
		}

		/// <summary>
		/// 권장 레벨보다 플레이어 레벨이 5 넘게 높으면 초과 레벨당 보상 10% 감소 (최대 90%)
		/// </summary>
		public static float GetPlayerLevelRevise(int recommend_level)
		{
			if (Player.Instance == null)
				return 0f;

			// The first 5 levels above the recommendation carry no penalty.
			int over = Player.Instance.Level - recommend_level - 5;
			if (over <= 0)
				return 0f;
			// For example, level 20 against a recommendation of 12 gives over 3, so the result is
			// -0.3. Level 40 against 5 gives over 30, which is capped at -0.9.
			return -Mathf.Min(over * 0.1f, 0.9f);
		}

		/// <summary>
		/// 플레이어 레벨에 맞는 던전 난이도 (10레벨마다 1단계)
		/// </summary>
		public static int GetDungeonGrade()
		{
			int level = Player.Instance != null ? Player.Instance.Level : 1;
			// Integer division groups levels by tens. Levels 1 to 10 give grade 1, 11 gives 2 and
			// 25 gives 3. The Max call keeps the grade at 1 or more for low or missing levels.
			return Mathf.Max(1, (level - 1) / 10 + 1);
		}

		public static int GetSalvationIndex()
		{
			return GetRandomQuestIndex(QuestType.Salvations);
		}

		public static int GetDeathMatchIndex()
		{
			return GetRandomQuestIndex(QuestType.deathmatch);
		}

		public static int GetFriendlyMatchIndex()
		{
			return GetRandomQuestIndex(QuestType.Arena);
		}

		// 해당 타입의 맵(퀘스트) 중 하나
		private static int GetRandomQuestIndex(QuestType type)
		{
			// Only entries with QuestLevel 1 are considered, so each map is drawn once, not once
			// per difficulty.
			List<SDataQuest> list = SystemDataMgr.Instance.QuestMgr.GetAllQuest().FindAll(x => x.QuestType == type && x.QuestLevel == 1);
			if (list.Count == 0)
				return 0;
			// The integer Random.Range excludes its upper bound, so every index in the list can be
			// drawn. An empty list returns 0 above.
			return list[UnityEngine.Random.Range(0, list.Count)].Index;
		}
		#endregion

		#region Transform, Renderer
		public static Transform FindRecursively(Transform parent, string name)
		{
			if (parent == null)
				return null;
			// The search is depth-first and checks the node itself before its children. The first
			// match in child order is returned.
			if (parent.name == name)
				return parent;

			for (int i = 0; i < parent.childCount; i++)
			{
				Transform found = FindRecursively(parent.GetChild(i), name);
				if (found != null)
					return found;
			}
			return null;
		}

		public static void SetParent(Transform parent, Transform child)
		{
			// The local transform is reset, so the child sits at the parent's origin with unit
			// scale whatever it had before.
			child.parent = parent;
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
			child.localScale = Vector3.one;
		}

		public static void SetActiveRecursively(Transform parent, bool active)
		{
			// Each descendant's own active flag is set as well, so a child that was switched off
			// separately also follows the new state.
			parent.gameObject.SetActive(active);
			for (int i = 0; i < parent.childCount; i++)
				SetActiveRecursively(parent.GetChild(i), active);
		}

		public static void SetRendererRecursively(Transform parent, bool enable)
		{
			// The true argument includes inactive children, and the parent's own renderers are
			// included too.
			Renderer[] renderers = parent.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				if (IsValidRenderer(renderers[i]))
					renderers[i].enabled = enable;
			}
		}

		/// <summary>
		/// 캐릭터 몸체 렌더러인지 (파티클 등 이펙트는 제외)
		/// </summary>
		public static bool IsValidRenderer(this Renderer renderer)
		{
			if (renderer == null)
				return false;
			// Only mesh and skinned mesh renderers pass, so particle and other effect renderers
			// keep their state.
			return (renderer is MeshRenderer) || (renderer is SkinnedMeshRenderer);
		}
		#endregion

		#region Field (ground, navigation)
		private const float GROUND_CHECK_HEIGHT = 5f;

		private static int GroundMask
		{
			// The layer index is looked up on each access.
			get { return 1 << LayerMask.NameToLayer("ground"); }
		}

		/// <summary>
		/// 위치 아래의 바닥 (바닥이 없으면 그대로)
		/// </summary>
		public static Vector3 GetGroundContact(Vector3 position)
		{
			RaycastHit hit;
			// The ray starts 5 units above the point and reaches 20 units down, so it finds ground
			// from 5 above to 15 below. For example, from y = 0 it covers y = 5 down to y = -15.
			if (Physics.Raycast(position + Vector3.up * GROUND_CHECK_HEIGHT, Vector3.down, out hit, GROUND_CHECK_HEIGHT * 4f, GroundMask))
				return hit.point;
			return position;
		}

		public static bool IsOnGround(Vector3 position)
		{
			RaycastHit hit;
			// This is the same probe as GetGroundContact, but only the hit result is returned.
			return Physics.Raycast(position + Vector3.up * GROUND_CHECK_HEIGHT, Vector3.down, out hit, GROUND_CHECK_HEIGHT * 4f, GroundMask);
		}

		/// <summary>
		/// 네비메쉬 위의 가장 가까운 위치 (없으면 그대로)
		/// </summary>
		public static Vector3 GetClosestPointOnNavMesh(Vector3 position, float max_distance)
		{
			NavMeshHit hit;
			// The search is limited to max_distance. If nothing is found within it, the input
			// position comes back unchanged.
			if (NavMesh.SamplePosition(position, out hit, max_distance, NavMesh.AllAreas))
				return hit.position;
			return position;
		}

		/// <summary>
		/// 네비게이션 경로 거리 (경로가 없으면 float.MaxValue)
		/// </summary>
		public static float GetNavigationDistance(Vector3 from, Vector3 to)
		{
			NavMeshPath path = new NavMeshPath();
			if (NavMesh.CalculatePath(from, to, NavMesh.AllAreas, path) == false)
				return float.MaxValue;

			Vector3[] corners = path.corners;
			float distance = 0f;
			// The path length is the sum of its corner-to-corner segments. For example, corners
			// (0,0,0), (3,0,0) and (3,0,4) give 3 + 4 = 7. A path with fewer than two corners
			// gives 0.
			for (int i = 1; i < corners.Length; i++)
				distance += Vector3.Distance(corners[i - 1], corners[i]);
			return distance;
		}

		/// <summary>
		/// 두 캐릭터 사이 거리 (몸 반지름 제외)
		/// </summary>
		public static float GetDistanceBetweenController(MoveController a, MoveController b)
		{
			Vector3 diff = b.CachedTransform.position - a.CachedTransform.position;
			// Height is dropped, so the distance is measured on the ground plane only.
			diff.y = 0f;
			// For example, centers 5 apart with radii 0.5 and 1 give 3.5. Overlapping bodies give
			// 0, never a negative value.
			return Mathf.Max(0f, diff.magnitude - a.GetRadius() - b.GetRadius());
		}

		/// <summary>
		/// dir 방향에서 좌우로 angle_step씩 max_angle까지 돌려보며 distance 만큼 떨어진 바닥 위치를 찾는다 (없으면 Vector3.zero)
		/// </summary>
		public static Vector3 GetMovablePoint(Vector3 position, Vector3 dir, float max_angle, float angle_step, float distance)
		{
			// The direction is flattened and normalized. A vertical or zero direction has no
			// usable heading, so it returns Vector3.zero.
			dir.y = 0f;
			if (dir.sqrMagnitude <= 0f)
				return Vector3.zero;
			dir.Normalize();

			// A step of zero or less would never advance the loop, so it is replaced by max_angle,
			// which probes only 0 and ±max_angle, or by 1 when max_angle is not positive.
			if (angle_step <= 0f)
				angle_step = max_angle > 0f ? max_angle : 1f;

			// The probes alternate around the heading. With max 90 and step 30, the order is 0,
			// +30, -30, +60, -60, +90, -90. A negative max_angle probes nothing and returns
			// Vector3.zero.
			for (float angle = 0f; angle <= max_angle; angle += angle_step)
			{
				Vector3 right = Quaternion.Euler(0f, angle, 0f) * dir;
				Vector3 point = position + right * distance;
				if (IsOnGround(point))
					return point;

				// At angle 0 both sides are the same point, so the left probe is skipped.
				if (angle > 0f)
				{
					Vector3 left = Quaternion.Euler(0f, -angle, 0f) * dir;
					point = position + left * distance;
					if (IsOnGround(point))
						return point;
				}
			}
			return Vector3.zero;
		}
		#endregion

		#region Camera, damage
		/// <summary>
		/// 메인 카메라를 흔든다
		/// </summary>
		public static void ShakeCamera(float range)
		{
			if (range <= 0f)
				return;

			Camera camera = Camera.main;
			if (camera == null)
				return;

			// The camera shakes by range on its x and y axes for 0.2 seconds. A range of zero or
			// less, or a missing main camera, returns early with no shake.
			iTween.ShakePosition(camera.gameObject, new Vector3(range, range, 0f), 0.2f);
		}

		public static Color32 GetAbnormalHPColor(AbnormalType type)
		{
			switch (type)
			{
				case AbnormalType.Stun: return new Color32(255, 230, 0, 255);
				case AbnormalType.Weak: return new Color32(160, 80, 255, 255);
				case AbnormalType.Poison: return new Color32(80, 220, 40, 255);
				case AbnormalType.Explosion: return new Color32(255, 120, 0, 255);
			}
			// Any abnormal type not listed here gets the default red.
			return new Color32(220, 20, 20, 255);
		}

		public static void SetAbnormalDamageColor(dfLabel label, AbnormalType type)
		{
			// The label reuses the HP bar color, so a damage number matches the bar tint for the
			// same state.
			label.Color = GetAbnormalHPColor(type);
		}

		public static void SetElementDamageColor(dfLabel label, ElementType type)
		{
			switch (type)
			{
				case ElementType.Fire: label.Color = new Color32(255, 90, 40, 255); break;
				case ElementType.Wind: label.Color = new Color32(90, 230, 140, 255); break;
				case ElementType.Electronic: label.Color = new Color32(80, 200, 255, 255); break;
				case ElementType.Darkness: label.Color = new Color32(190, 90, 255, 255); break;
				// Non-elemental types show white.
				default: label.Color = new Color32(255, 255, 255, 255); break;
			}
		}

		/// <summary>
		/// 받는 쪽의 속성 저항이 높을수록 데미지 글자를 작게 (저항 100에서 0.8배)
		/// </summary>
		public static void SetDamageSize(dfLabel label, ElementType type, Ability ability)
		{
			float resist = 0f;
			if (ability != null)
			{
				switch (type)
				{
					case ElementType.Fire: resist = ability.FireResist; break;
					case ElementType.Wind: resist = ability.WindResist; break;
					case ElementType.Electronic: resist = ability.ElectronicResist; break;
					case ElementType.Darkness: resist = ability.DarknessResist; break;
				}
			}
			// Resistance is mapped from 0..100 to a scale of 1..0.8. For example, resist 50 gives
			// 0.9, resist of 100 or more gives 0.8, and a negative resist or a null ability gives
			// 1.0.
			label.TextScale = Mathf.Lerp(1f, 0.8f, Mathf.Clamp01(resist / 100f));
		}
		#endregion

		#region Serialize (Photon custom properties)
		/// <summary>
		/// 객체를 바이트 배열로 (타입 이름 + 필드)
		/// </summary>
		public static byte[] ObjectToByteArray(object obj)
		{
			if (obj == null)
				return null;

			JsonObject json = new JsonObject();
			// The assembly-qualified type name is stored beside the data, so ByteArrayToObject can
			// rebuild the same runtime type. Serialization uses the runtime type, not the declared
			// one.
			json["type"] = obj.GetType().AssemblyQualifiedName;
			json["data"] = JsonSerializer.SerializeToNode(obj, obj.GetType(), SaveDataMgr.SerializeOptions);
			// The JSON envelope {"type": ..., "data": ...} is sent as UTF-8 bytes. A null object
			// gives null, and no envelope is written for it.
			return Encoding.UTF8.GetBytes(json.ToJsonString());
		}

		public static object ByteArrayToObject(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
				return null;

			try
			{
				JsonObject json = JsonNode.Parse(Encoding.UTF8.GetString(bytes)) as JsonObject;
				if (json == null)
					return null;

				Type type = Type.GetType((string)json["type"]);
				// For a List<T>, the assembly test below applies to T. For any other type, it
				// applies to the type itself.
				Type element = type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : type;
				// The type null check runs before element.Assembly is read, so short-circuiting
				// stops it from being read on an unresolved type. Types outside this assembly and
				// the InventoryData assembly give null.
				if (type == null || json["data"] == null || (element.Assembly != typeof(Util).Assembly && element.Assembly != typeof(InventoryData).Assembly))
					return null;
				return json["data"].Deserialize(type, SaveDataMgr.SerializeOptions);
			}
			catch (Exception)
			{
				// Malformed JSON, an unknown or missing type name, or a failed conversion all
				// return null; no exception is thrown to the caller.
				return null;
			}
		}
		#endregion
	}
}
