/*
 * Loads the shipped system data and localization bundles directly, checks lookups in them, then
 * writes and reads local save data across two data folders. Run drives a load coroutine by hand.
 * It steps the enumerator and recurses into any yielded IEnumerator, so a nested load finishes
 * before the outer one goes on; other yielded values are skipped. Each bundle is loaded, handed to
 * SystemDataMgr, then unloaded, so the lookups that follow run after the unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BMNet;
using Ire;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	// The system data (data/ bundles) the jobs look things up in, and the local save data.
	[Collection("Engine")]
	public class CoreDataTests
	{
		static void Run(IEnumerator routine)
		{
			while (routine.MoveNext())
			{
				IEnumerator nested = routine.Current as IEnumerator;
				if (nested != null)
					Run(nested);
			}
		}

		static void LoadSystemData()
		{
			Run(ResourcesMgr.LoadAssetBundle("defaultdata.telrenix"));
			SystemDataMgr.Instance.InitializeDefaultData();
			ResourcesMgr.UnloadAssetBundle("defaultdata.telrenix");

			Run(ResourcesMgr.LoadAssetBundle("localize.en"));
			// The English table is stored in its bundle under its own name. The as cast gives null
			// if that object is not a SystemData_Localize, and reading localize.data would then
			// fail.
			SystemData_Localize localize = ResourcesMgr.GetAssetBundle("localize.en", "SystemData_Localize_EN") as SystemData_Localize;
			SystemDataMgr.Instance.LocalizeMgr.Initialize(localize.data);
			ResourcesMgr.UnloadAssetBundle("localize.en");
		}

		[Fact]
		public void ItemsPlayerLevelsAndTextsAreFoundInTheShippedData()
		{
			LoadSystemData();

			SDataItem weapon = SystemDataMgr.Instance.ItemMgr.Find(10001);
			Assert.Equal(ItemCategory.Weapon, weapon.Category);
			Assert.Equal(ItemType.SMG, weapon.Type);
			Assert.Equal(EquipSlot.Weapons, Util.GetEquipSlot(weapon.Type));
			Assert.NotNull(weapon.Ability.Ability);
			Assert.Null(SystemDataMgr.Instance.ItemMgr.Find(1, true));

			// Levels are found by experience. 0 and 99 give level 1, 100 gives level 2, and
			// experience past the whole table gives the last row, level 50.
			Assert.Equal(1, SystemDataMgr.Instance.PlayerMgr.FindByExp(0).Level);
			Assert.Equal(1, SystemDataMgr.Instance.PlayerMgr.FindByExp(99).Level);
			Assert.Equal(2, SystemDataMgr.Instance.PlayerMgr.FindByExp(100).Level);
			SDataPlayer last = SystemDataMgr.Instance.PlayerMgr.FindByExp(long.MaxValue);
			Assert.Equal(50, last.Level);

			Assert.Equal("Training SMG", Util.LocalizedNameString(weapon.Localize));
			Assert.Equal("x3", string.Format(Util.LocalizedContentsString("COUNT"), 3));
			// The Util helpers give back the key itself when it is missing, while the manager's
			// Find gives null.
			Assert.Equal("NO_SUCH_KEY", Util.LocalizedNameString("NO_SUCH_KEY"));
			Assert.Equal("NO_SUCH_KEY", Util.LocalizedContentsString("NO_SUCH_KEY"));
			Assert.Null(SystemDataMgr.Instance.LocalizeMgr.Find("NO_SUCH_KEY"));
			Assert.NotNull(SystemDataMgr.Instance.PopupMgr.Find(PopupType.TWO));
		}

		[Fact]
		public void SavedDataSurvivesAReloadAndUnsavedDataDoesNot()
		{
			string original = Engine.PersistentFolder;
			string device = Path.Combine(Path.GetTempPath(), "CoreDataTests", Guid.NewGuid().ToString("N"));
			string other = Path.Combine(Path.GetTempPath(), "CoreDataTests", Guid.NewGuid().ToString("N"));
			try
			{
				// Both the save data and the device id follow Engine.PersistentFolder, so
				// switching the folder stands for switching the device.
				Engine.PersistentFolder = device;
				string uid = Util.GetAndroid_UID();
				SaveDataMgr.WriteApplicationData<string>("?tag=LANGUAGE", "EN");
				SaveDataMgr.WriteApplicationData<int>("?tag=Cancel_SNS", 1);
				SaveDataMgr.SaveApplicationData();
				SaveDataMgr.WriteUserData<int, int>("?tag=CLEARQUEST", new Dictionary<int, int> { { 20001, 2 } });
				SaveDataMgr.WriteUserData("?tag=ZOOMOUT", true);
				SaveDataMgr.SaveUserData();
				// MINIMAP is written after SaveUserData and never saved, so it is not found when
				// the folder is read again.
				SaveDataMgr.WriteUserData("?tag=MINIMAP", false);

				// another device (data folder), then back: what was saved is read again from the files
				Engine.PersistentFolder = other;
				Assert.NotEqual(uid, Util.GetAndroid_UID());
				string language;
				// A fresh folder holds none of the keys that were saved.
				Assert.False(SaveDataMgr.LoadApplicationData("?tag=LANGUAGE", out language));
				bool zoom;
				Assert.False(SaveDataMgr.LoadUserData("?tag=ZOOMOUT", out zoom));

				Engine.PersistentFolder = device;
				Assert.Equal(uid, Util.GetAndroid_UID());
				Assert.True(SaveDataMgr.LoadApplicationData("?tag=LANGUAGE", out language));
				Assert.Equal("EN", language);
				byte cancel;
				// Cancel_SNS was written as an int and is read back here into a byte.
				Assert.True(SaveDataMgr.LoadApplicationData("?tag=Cancel_SNS", out cancel));
				Assert.Equal(1, cancel);
				Assert.True(SaveDataMgr.LoadUserData("?tag=ZOOMOUT", out zoom));
				Assert.True(zoom);
				bool minimap;
				Assert.False(SaveDataMgr.LoadUserData("?tag=MINIMAP", out minimap));
				// The CLEARQUEST map written above holds 2 for quest 20001: asking for 2 passes
				// and asking for 3 does not.
				Assert.True(Util.IsClearedQuest(20001, 2));
				Assert.False(Util.IsClearedQuest(20001, 3));
			}
			finally
			{
				// The folder is restored in finally so that later tests in the Engine collection
				// don't run on the temporary one.
				Engine.PersistentFolder = original;
			}
		}
	}
}
