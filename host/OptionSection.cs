using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Ire.Host
{
	/// <summary>
	/// What the camp scene's settings section (Option) holds beyond the controls its fields name: a language
	/// button (SelectLanguage) for each language this build ships texts for (data/localize.&lt;lang&gt;.json),
	/// and the night push checkbox inside the control shown for Korean only.
	/// </summary>
	public static class OptionSection
	{
		public static void Build(Option option)
		{
			if (option == null)
				return;
			option.nightPush.transform.SetParent(option.nightControl.transform, false);
			foreach (GameLanguage language in Enum.GetValues(typeof(GameLanguage)).Cast<GameLanguage>()
				.Where(l => File.Exists(Path.Combine(Engine.DataFolder, "localize." + l.ToString().ToLowerInvariant() + ".json"))))
			{
				var button = new GameObject(language.ToString());
				button.transform.SetParent(option.transform, false);
				button.AddComponent<dfButton>().Text = language.ToString();
				button.AddComponent<SelectLanguage>().language = language;
			}
		}
	}
}
