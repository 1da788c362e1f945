/*
 * Shows the entry screen for a dungeon before it starts. Init loads the dungeon's first quest at
 * the current dungeon grade and fills monster slots, drop item rows, reward and recommendation
 * labels, the preset name, a timer and the costs on the two entry buttons. Players cycle through
 * inventory presets, then start either by paying gems after a confirmation popup or by using item
 * 97400. Both paths queue the dungeon's quest indexes and send the create request. OnCreateDungeon
 * then takes the first queued quest, stores the chosen preset for the quest index and switches to
 * the game. Clear hides the screen and releases what Init loaded, and it nulls the quest field
 * that OnCreateDungeon still reads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using BMNet;

namespace Ire
{
	public class DungeonGuide : MonoBehaviour
	{
		public dfPanel panel;
		public dfLabel dungeonName;

		public dfScrollPanel monsters;
		public dfScrollPanel items;

		public dfPanel dungeonInfo;
		public dfPanel battleInfo;

		public dfLabel presetName;
		public dfLabel timer;

		public dfButton gemButton;
		public dfButton itemButton;
		
		private SDataDungeon dungeon;
		private DungeonListData dungeonList;
		private SDataQuest quest;

		/// <summary>
		/// Preset slot shown on screen: -1 means no preset (the default name), while 0 to
		/// PresetCount-1 selects a saved preset.
		/// </summary>
		private int select_slot = -1;

		/// <summary>
		/// This and the three lookups below map child object names to the case numbers of the
		/// matching switch in Init. Names not listed return false, and that child is skipped.
		/// </summary>
		private static bool GetMonsterValue(string key, out int value) {
			switch(key){
			case "Icon":
				value = 0;
				return true;
			case "Label":
				value = 1;
				return true;
			default:
				value = 0;
				return false;
			}
		}

		private static bool GetItemValue(string key, out int value) {
			switch(key){
			case "Icon":
				value = 0;
				return true;
			case "IconBack":
				value = 1;
				return true;
			case "Name":
				value = 2;
				return true;
			case "Grade":
				value = 3;
				return true;
			case "Step":
				value = 4;
				return true;
			default:
				value = 0;
				return false;
			}
		}

		private static bool GetInfoValue(string key, out int value) {
			switch(key){
			case "Exp":
				value = 0;
				return true;
			case "Gold":
				value = 1;
				return true;
			case "GuildFame":
				value = 2;
				return true;
			default:
				value = 0;
				return false;
			}
		}

		private static bool GetBattleValue(string key, out int value) {
			switch(key){
			case "RecommendAttack":
				value = 0;
				return true;
			case "RecommendDefense":
				value = 1;
				return true;
			case "RecommendLv":
				value = 2;
				return true;
			default:
				value = 0;
				return false;
			}
		}

		public void Init(SDataDungeon dungeon_data, DungeonListData dungeon){
			this.dungeon = dungeon_data;
			dungeonList = dungeon;

			// Only the first quest index is shown, at the grade from Util.GetDungeonGrade. All
			// indexes are queued only when the dungeon is created.
			quest = SystemDataMgr.Instance.QuestMgr.Find(this.dungeon.QuestIndex[0], Util.GetDungeonGrade());

			panel.IsVisible = true;
			dungeonName.Text = Util.LocalizedNameString(quest.Index.ToString());

			for(int i = 0, count = monsters.Controls.Count; i < count; i++){
				dfControl monster = monsters.Controls[i];
				//-110713 몬스터 3마리 이하로 등록된 퀘스트 있음 - 일단 땜빵함
				int m = 0;
				// Each slot's ZOrder is its index into quest.Monsters. A slot beyond the array, or
				// an id of 0, hides all of its children. For example, with three monsters listed,
				// a slot at ZOrder 3 stays hidden.
				if(quest.Monsters.Length > monster.ZOrder){
					m = quest.Monsters[monster.ZOrder];
				}
				
				for(int j = 0, count2 = monster.Controls.Count; j < count2; j++){
					dfControl control = monster.Controls[j];
					if(m == 0){
						control.IsVisible = false;
					} else {
						control.IsVisible = true;

						int v;
						if(GetMonsterValue(control.name, out v))
						switch(v){
						case 0:
							dfTextureSprite icon = control as dfTextureSprite;
							SDataMonster monsterData = SystemDataMgr.Instance.MonsterMgr.Find(m);
							// The texture is loaded by this path here and unloaded by the same
							// path in Clear.
							icon.Texture = ResourcesMgr.LoadResource(Util.AppendString("UI/Monster/", monsterData.Icon)) as Texture2D;
							icon.Tooltip = Util.LocalizedTooltipString(monsterData.Localize.ToString());
							break;
						case 1:
							dfLabel label = control as dfLabel;
							label.Text = Util.LocalizedNameString(m.ToString());
							break;
						}
					}
				}
			}
			GameObject item_frame = ResourcesMgr.LoadResource ("UI/Camp/DropItem") as GameObject;
			// Rows follow DropItems order, and the loop stops at the first index the item table
			// cannot find, so no later items are shown.
			for(int i = 0, count = quest.DropItems.Length; i < count; i++){
				SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(quest.DropItems[i], true);
				if(item == null) break;
				dfControl control = items.AddPrefab(item_frame);
				control.AllowSignalEvents = false;

				ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
				binding.data = item;
				// Clicking a row passes its SDataItem to ViewInfo.
				binding.click_binding = ViewInfo<object>;
				
				Color32 color = Util.GetItemGradeColor(item.Grade);
				
				int count2 = control.Controls.Count;
				for(int j = 0; j < count2; j++){
					dfControl sub = control.Controls [j];
					
					int v;
					if(GetItemValue(sub.name, out v))
					switch(v){
					case 0:
						dfSprite itemIcon = sub as dfSprite;
						itemIcon.SpriteName = item.IconName;
						break;
						
					case 1:
						dfSprite itemIconBack = sub as dfSprite;
						itemIconBack.SpriteName = Util.GetItemRarityFrame(item.Rarity);
						break;
						
					case 2:
						dfLabel itemName = sub as dfLabel;
						itemName.Text = Util.LocalizedNameString (item.Localize);
						itemName.Color = color;
						break;
						
					case 3:
						dfLabel itemGrade = sub as dfLabel;
						itemGrade.Text = Util.GetItemGradeString(item.Grade, 0);
						itemGrade.Color = color;
						break;
						
					case 4:
						// Only weapons and armor show a step; every other category hides the Step
						// label.
						if (item.Category == ItemCategory.WEAPON
						    || item.Category == ItemCategory.ARMOR) {
							sub.IsVisible = true;
							
							dfLabel itemStep = sub as dfLabel;
							itemStep.Text = Util.GetItemGradeStep(item.Step);
						} else {
							sub.IsVisible = false;
						}
						break;
					}
				}
			}
			item_frame = null;

			// Scales exp and gold below. For example, EXP 200 with revise -0.1 gives 180, floored;
			// gold is skipped only when it is 0.
			float revise = Util.GetPlayerLevelRevise(quest.RecommendLevel);

			for(int i = 0, count = dungeonInfo.Controls.Count; i < count; i++){
				dfControl control = dungeonInfo.Controls[i];

				int v;
				if(GetInfoValue(control.name, out v))
				switch(v){
				case 0:
					dfLabel exp = control as dfLabel;
					float qexp = quest.EXP;
					if(revise != 0){
						qexp += qexp * revise;
						qexp = Mathf.Floor(qexp);
					}
					exp.Text = Util.ConvertNumberForm(qexp);
					break;
					
				case 1:
					dfLabel gold = control as dfLabel;
					float qgold = quest.Gold;
					if(qgold != 0){
						qgold += qgold * revise;
						qgold = Mathf.Floor(qgold);
					}
					gold.Text = Util.ConvertNumberForm(qgold);
					break;
					
				case 2:
					dfLabel fame = control as dfLabel;
					// Guild fame is shown without the level revise.
					fame.Text = Util.ConvertNumberForm(quest.EarnGuildFame);
					break;
				}
			}

			for(int i = 0, count = battleInfo.Controls.Count; i < count; i++){
				dfControl control = battleInfo.Controls[i];

				int v;
				if(GetBattleValue(control.name, out v))
				switch(v){
				case 0:
					dfLabel atk = control as dfLabel;
					// Shows the first recommended name, plus a comma and a second name only when
					// the array has exactly two entries. The array needs at least one entry.
					atk.Text = string.Format(Util.LocalizedContentsString("RECOMMENDATTACK"), Util.LocalizedNameString (quest.RecommendAttack[0]), quest.RecommendAttack.Length != 2 ? string.Empty : Util.AppendString(", ", Util.LocalizedNameString (quest.RecommendAttack[1])));
					break;
					
				case 1:
					dfLabel def = control as dfLabel;
					def.Text = string.Format(Util.LocalizedContentsString("RECOMMENDDEFENSE"), Util.LocalizedNameString (quest.RecommendDefense[0]), quest.RecommendDefense.Length != 2 ? string.Empty : Util.AppendString(", ", Util.LocalizedNameString (quest.RecommendDefense[1])));
					break;
					
				case 2:
					dfLabel lev = control as dfLabel;
					int level = quest.RecommendLevel;
					// The label is white when the player meets the recommended level and a red
					// tone otherwise.
					if(Player.Instance.Level >= level) {
						lev.Color = Color.white;
					} else {
						lev.Color = new Color32(178, 52, 47, 255);
					}
					lev.Text = string.Format(Util.LocalizedContentsString("RECOMMENDLEVEL"), level);					
					break;
				}
			}

			Dictionary<int, int> last_used_preset;
			
			// The saved dictionary maps a quest index to the last preset used for it, and a quest
			// without an entry starts at -1. If nothing is saved, select_slot keeps its current
			// value.
			if(SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTUSEDPRESET", out last_used_preset)){
				if(!last_used_preset.TryGetValue(quest.Index, out select_slot)){
					select_slot = -1;
				}
			}


			// Applies select_slot to the inventory right away, so the player's active preset
			// changes as soon as the screen opens.
			SetPreset ();

			// Here dungeon is the DungeonListData parameter, which hides the field of the same
			// name. The timer shows only when list data is given and time remains.
			if (dungeonList != null && dungeon.dungeon_remain_time > 0) {
				timer.IsVisible = true;
				timer.Text = string.Format (Util.LocalizedContentsString ("GEMINITTIMER"), Util.ConvertDetailCutTimeString (dungeonList.dungeon_remain_time));
			} else {
				timer.IsVisible = false;
			}
			// The gem cost is OpenGem, multiplied by dungeon_try_count when list data is present;
			// for example, OpenGem 50 with a try count of 3 costs 150. CreateDungeonByGem computes
			// it the same way.
			int open_gem = dungeonList == null ? this.dungeon.OpenGem : this.dungeon.OpenGem * dungeonList.dungeon_try_count;
			dfLabel gemLabel = gemButton.Controls [0] as dfLabel;
			gemLabel.Text = Util.AppendString (Util.SpriteMarkup ("Icon_Gem"), Util.ConvertNumberForm (open_gem));
			gemLabel.Color = Player.Instance.Gem >= open_gem ? Color.white : Color.red;

			SDataItem ticket = SystemDataMgr.Instance.ItemMgr.Find (97400, false);
			dfLabel ticketLabel = itemButton.Controls [0] as dfLabel;
			// Item entry costs one item 97400. The label turns red when none is owned, but the
			// button's state depends only on the clear check below.
			ticketLabel.Text = Util.AppendString (Util.SpriteMarkup (ticket.IconName), 1);
			if (Player.Instance.InvenMgr.GetOwnItemCount (97400) == 0) {
				ticketLabel.Color = Color.red;
			} else {
				ticketLabel.Color = Color.white;
			}

			if (CampMgr.Instance.IsTutorial) {
				CampMgr.Instance.NextTutorialOverlay ();
			}

			// Both entry buttons are enabled only when the quest's previous quest and level are
			// cleared.
			bool is_cleared = Util.IsClearedQuest(quest.PrevIndex, quest.PrevLevel);
			itemButton.IsEnabled = is_cleared;
			gemButton.IsEnabled = is_cleared;
		}

		/// <summary>
		/// Cycles forward from -1 through PresetCount-1 and wraps back to -1. With three presets
		/// the order is -1, 0, 1, 2, -1.
		/// </summary>
		public void NextPreset(){
			if (select_slot < Player.Instance.InvenMgr.PresetCount - 1) {
				select_slot++;
			} else {
				select_slot = -1;
			}
			SetPreset ();
		}

		/// <summary>
		/// Cycles the other way: from -1 it jumps to the last preset, PresetCount-1.
		/// </summary>
		public void PreviousPreset(){
			if (select_slot == -1) {
				select_slot = Player.Instance.InvenMgr.PresetCount - 1;
			} else {
				select_slot--;
			}
			SetPreset ();
		}
		
		public void SetPreset(){
			Player.Instance.InvenMgr.preset = select_slot;

			// ItemPreset is read after preset is set, so the name shown follows the slot just
			// stored. A null set means no preset, shown with the default name.
			ItemSet set = Player.Instance.InvenMgr.ItemPreset;
			if (set == null) {
				presetName.Text = Util.LocalizedNameString ("DEFAULTPRESET");
				return;
			}

			presetName.Text = set.GetName ();
		}

		public void Clear(){
			// The inventory preset is reset before the early return, so even a guide whose Init
			// never ran leaves no preset selected.
			Player.Instance.InvenMgr.preset = -1;
			if (dungeon == null)
				return;
			
			panel.IsVisible = false;
			
			if (quest != null) {
				for(int i = 0, count = quest.Monsters.Length; i < count; i++){
					int id = quest.Monsters[i];
					//-110713 몬스터 3마리 이하로 등록된 퀘스트 있음 - 일단 땜빵함
					if(id != 0){
						SDataMonster monster = SystemDataMgr.Instance.MonsterMgr.Find(quest.Monsters[i]);
						if (monster != null) {
							// Releases each monster icon texture that Init loaded. The monster
							// slots themselves are reused, while the drop item rows are removed
							// below.
							ResourcesMgr.UnLoadResource (Util.AppendString ("UI/Monster/", monster.Icon));
						}
					}
				}
			}
			Util.AllRemoveChildControl(items);
			quest = null;
			this.StopAllCoroutines ();
			CampMgr.Instance.CloseItemInformation ();
		}

		public void CreateDungeonByGem(){
			int open_gem = dungeonList == null ? this.dungeon.OpenGem : this.dungeon.OpenGem * dungeonList.dungeon_try_count;
			if(Player.Instance.Gem < open_gem){ 
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
				return;
			}
			
			SDataLocalize localizeOpen = SystemDataMgr.Instance.LocalizeMgr.Find("CREATEDUNGEON");
			// The popup text is the localized name and contents plus the gem cost.
			// OnConfirmCreateDungeon receives the player's choice.
			string[] args = new string[] {localizeOpen.Name, localizeOpen.Contents, Util.AppendString(Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(open_gem))};
			Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmCreateDungeon);
			popup.SetData(args);
		}

		public void CreateDungeonByItem(){
			if (!Util.IsClearedQuest(quest.PrevIndex, quest.PrevLevel))
				return;

			// A full inventory blocks item entry, except during the tutorial.
			if (!CampMgr.Instance.IsTutorial && Player.Instance.InvenMgr.IsMax) {
				CampMgr.Instance.AddToast (Util.LocalizedContentsString ("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
				return;
			}
			int owncnt = Player.Instance.InvenMgr.GetOwnItemCount (97400);
			if (owncnt > 0) {
				// The queue is built before the request because OnCreateDungeon dequeues the first
				// quest index as the quest to play.
				DungeonMgr.dungeon_queue = new Queue<int> (dungeon.QuestIndex);
				WebController.Instance.CreateDungeon (dungeon.Index, Util.GetDungeonGrade (),TradeType.USE_ITEM, OnCreateDungeon<object>);
			} else {
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOT_ENOUGH_DUNGEONKEY"));
			}
		}

		void OnConfirmCreateDungeon(bool is_ok){
			if (is_ok) {
				DungeonMgr.dungeon_queue = new Queue<int>(dungeon.QuestIndex);
				WebController.Instance.CreateDungeon(dungeon.Index, Util.GetDungeonGrade(), TradeType.DUNGEON_CHARGE, OnCreateDungeon<object>);
			}
		}

		void OnCreateDungeon<T>(T data){
			var response = data as Res_CreateDungeon;
			// Any stored DUNGEONBACKUP entry is deleted before the new dungeon starts.
			if(ES2.Exists("DUNGEONBACKUP")){
				ES2.Delete("DUNGEONBACKUP");
			}
			DungeonMgr.dungeon_data = dungeon;
			GameMgr.QuestData = SystemDataMgr.Instance.QuestMgr.Find(DungeonMgr.dungeon_queue.Dequeue(), Util.GetDungeonGrade());
			GameMgr.response = response;

			Dictionary<int, int> last_used_preset;
			// With no preset chosen, the quest's saved entry is removed so the next visit starts
			// at the default. Otherwise the chosen slot is added or overwritten for quest.Index.
			if(Player.Instance.InvenMgr.preset == -1){ //did not select preset
				if(SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTUSEDPRESET", out last_used_preset)){
					if(last_used_preset.ContainsKey(quest.Index)){
						last_used_preset.Remove(quest.Index);
					}
				} else {
					last_used_preset = new Dictionary<int, int>();
				}
			} else {
				bool loaded = SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTUSEDPRESET", out last_used_preset);
				if(loaded){
					if(last_used_preset.ContainsKey(quest.Index)){
						last_used_preset[quest.Index] = Player.Instance.InvenMgr.preset;
					} else {
						last_used_preset.Add(quest.Index, Player.Instance.InvenMgr.preset);
					}
				} else {
					last_used_preset = new Dictionary<int, int>();
					last_used_preset.Add(quest.Index, Player.Instance.InvenMgr.preset);
				}
			}
			// The dictionary is written and saved before switching to the game.
			SaveDataMgr.WriteUserData<int, int>("?tag=LASTUSEDPRESET", last_used_preset);
			SaveDataMgr.SaveUserData();

			CampMgr.Instance.GoToGame();
		}

		public void Close(){
			Clear ();
		}
		
		/// <summary>
		/// Generic so it can serve as a ButtonDataBinding click handler; the data is forwarded
		/// unchanged to the camp's item information.
		/// </summary>
		public void ViewInfo<T>(T data){
			CampMgr.Instance.ItemInformation<T>(data);
		}
	}
}
