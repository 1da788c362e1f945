/*
 * Extends the player HUD for quest scenes: at start it fills the scene name and up to three
 * sub-quest labels, and after the base title sequence it plays the sub-quest tween and may show a
 * one-time zoom guide. HP gauges are tracked per MoveController in three dictionaries: boss gauges
 * live in a toast list, while comrade, actor and monster gauges are added under the information
 * panel. Bosses, comrades and actors get gauges in InitHP, but ordinary monsters get one lazily on
 * their first damage in UpdateHP. AbnormalMonsterHPGauge recolours gauges and RemoveHP releases
 * them, with monster gauges deactivated and queued for reuse. Pause builds one row per recorded
 * drop item and Resume clears those rows.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	public class QuestHUD : PlayerHUD
	{
		public dfPanel subQuestPanel;
		public dfTweenGroup subQuestTween;
		public dfScrollPanel drop_items;
		public dfLabel timer;
		
		public dfLabel scene_name;
		public dfControl bone;
		public dfLabel bone_count;
		
		public dfControl zoom_guide;

		/// <summary>
		/// Found inside the picker button by SetPickerButton, so it stays null until that runs;
		/// VisibleBoneIcon and HideBone depend on it.
		/// </summary>
		private dfLabel picker_bone;
		
		/// <summary>
		/// Assigned only by SetPortionLabel; RefreshPotionCount dereferences it, so the label must
		/// be set before any refresh.
		/// </summary>
		private dfLabel potion_count;
		
		/// <summary>
		/// Pool of deactivated monster gauges: RemoveHP enqueues them and UpdateHP dequeues and
		/// reactivates one before loading a new prefab.
		/// </summary>
		private Queue<MonsterGauge> gauge_queue = new Queue<MonsterGauge>();
		/// <summary>
		/// Each controller maps to at most one gauge per dictionary; the same controller instance
		/// is the key for creation, update, recolour and removal.
		/// </summary>
		private Dictionary<MoveController, MonsterGauge> monster_gauges = new Dictionary<MoveController, MonsterGauge>();
		private Dictionary<MoveController, BossGauge> boss_gauges = new Dictionary<MoveController, BossGauge>();
		private Dictionary<MoveController, ComradeGauge> comrade_gauges = new Dictionary<MoveController, ComradeGauge>();
		
		private void VisibleBoneCount()
		{
			bone.IsVisible = true;
			bone_count.Text = Util.ConvertNumberForm(Player.Instance.Bone);
		}
		
		public override void RefreshBoneCount()
		{
			bone_count.Text = Util.ConvertNumberForm(Player.Instance.Bone);
		}
		
		private void HideBoneCount()
		{
			bone.IsVisible = false;
		}
		
		/// <summary>
		/// Shows the price label and the owned bone count only for items whose BuyPrice is
		/// positive; for a missing or free item nothing changes, so labels keep their previous
		/// visibility.
		/// </summary>
		public override void VisibleBoneIcon(int index)
		{
			SDataItem sitem = SystemDataMgr.Instance.ItemMgr.Find(index);
			if( sitem != null && sitem.BuyPrice > 0 )
			{
				picker_bone.IsVisible = true;
				picker_bone.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), sitem.BuyPrice);
				VisibleBoneCount();
			}
		}
		
		public void HideBone()
		{
			picker_bone.IsVisible = false;
			HideBoneCount();
		}
		
		/// <summary>
		/// Hides both the price label and the bone count after the base picker is hidden.
		/// </summary>
		public override void HidePicker(Picker picker)
		{
			base.HidePicker(picker);
			HideBone();
		}

		/// <summary>
		/// base.Start runs first, and the zoom guide is hidden at the end until
		/// PlaySubAchivementTween may schedule it.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			
			SetSubQuest();

			if( scene_name != null && GameMgr.game_data != null )
			{
				string str = Util.LocalizedNameString(GameMgr.game_data.Index.ToString());
				// The localized scene string is a format whose {0} receives the localized name
				// built from "QUESTLEVEL" and the current quest level.
				scene_name.Text = string.Format(str, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", gm.QuestLevel)));
			}	
			
			HideZoomGuide();
		}
		
		/// <summary>
		/// Matches children by name, so panel children with other names are left untouched. Each
		/// SubQuestN label shows the localized sub-quest name, then a coloured parenthesis holding
		/// its localized description formatted with the first matching achievement's reward amount,
		/// revised to 2 places. With no achievement the parenthesis is empty: "( )".
		/// </summary>
		private void SetSubQuest()
		{
			if( GameMgr.game_data != null )
			{
				int count = subQuestPanel.Controls.Count;
				for( int i = 0; i < count; ++i )
				{
					dfControl control = subQuestPanel.Controls[i];
					switch( control.name )
					{
						case "SubQuest1":
						{
							string v = string.Empty;
							List<SDataAchievement> list = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest1);
							if (list != null && list.Count > 0)
							{
								v = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest1.ToString()), Util.ReviseFloatError(list[0].RewardAmount, 2));
							}
							else
							{
								v = string.Empty;
							}
							dfLabel label = control as dfLabel;
							label.Text = Util.AppendString( Util.LocalizedNameString((GameMgr.game_data.SubQuest1.ToString())), 
								 " [color #B89867](", v ,")[/color]");
						}
						break;
						case "SubQuest2":
						{
							string v = string.Empty;
							List<SDataAchievement> list = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest2);
							if (list != null && list.Count > 0)
							{
								v = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest2.ToString()), Util.ReviseFloatError(list[0].RewardAmount, 2));
							}
							else
							{
								v = string.Empty;
							}
							dfLabel label = control as dfLabel;
							label.Text = Util.AppendString( Util.LocalizedNameString((GameMgr.game_data.SubQuest2.ToString())), 
								 " [color #B89867](", v, ")[/color]");
						}
						break;
						case "SubQuest3":
						{
							string v = string.Empty;
							List<SDataAchievement> list = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest3);
							if (list != null && list.Count > 0)
							{
								v = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest3.ToString()), Util.ReviseFloatError(list[0].RewardAmount, 2));
							}
							else
							{
								v = string.Empty;
							}
							dfLabel label = control as dfLabel;
							label.Text = Util.AppendString( Util.LocalizedNameString((GameMgr.game_data.SubQuest3.ToString())), 
								 " [color #B89867](", v, ")[/color]");
						}
						break;		
						
					}
					
				}	
			}
		}

		/// <summary>
		/// Waits for the base title coroutine to finish before the sub-quest tween starts.
		/// </summary>
		public override IEnumerator PlayTitle()
		{
			yield return StartCoroutine(base.PlayTitle());
			
			PlaySubAchivementTween();
		}
		
		private void PlaySubAchivementTween()
		{
			subQuestTween.Reset();
			subQuestTween.Play();
		
			var is_watch = true;
			// The guide is shown when the flag is missing or false. The flag is then written as
			// true and saved at once, so later quests skip it. Invoke refers to the method by its
			// string name, so renaming VisibleZoomGuide or HideZoomGuide breaks the timed calls
			// silently.
			if( !SaveDataMgr.LoadUserData<bool>("?tag=ZOOMGUIDE", out is_watch) || !is_watch )
			{
				Invoke("VisibleZoomGuide", 5);
				SaveDataMgr.WriteUserData("?tag=ZOOMGUIDE", true);
				SaveDataMgr.SaveUserData();
			}
		}
		
		/// <summary>
		/// Visible for 5 seconds; together with the 5-second delay before it, the guide appears 5 s
		/// after the tween and disappears at 10 s.
		/// </summary>
		private void VisibleZoomGuide()
		{
			zoom_guide.IsVisible = true;
			
			Invoke("HideZoomGuide", 5);
		}
		
		private void HideZoomGuide()
		{
			zoom_guide.IsVisible = false;
		}

		/// <summary>
		/// Ordinary monsters are not handled here; UpdateHP creates their gauges. Only the boss
		/// branch checks for an existing key. The comrade and actor branches call Dictionary.Add
		/// directly, which throws on a second call for the same controller.
		/// </summary>
		public override void InitHP(MoveController controller)
		{
			if (controller is BossController)
			{
				if (!boss_gauges.ContainsKey(controller))
				{
					GameObject go = ResourcesMgr.LoadResource("UI/HUD/BossHP") as GameObject;
					var control = bossHPList.panel.AddPrefab(go);
					bossHPList.AddToast(control);
					
					BossGauge gauge = control.GetComponent<BossGauge>();
					MonsterController monster = controller as MonsterController;
					boss_gauges.Add(controller, gauge);
					gauge.InitGauge(monster);
					go = null;
				}
			}
			else if( controller is ComradeController )
			{
				var comrade = controller as ComradeController;
				if( comrade != null )
				{ 
					GameObject go = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
					var control = information.AddPrefab(go);
					var gauge = control.GetComponent<ComradeGauge>();
					// Comrade_Sn of -1 means there is no comrade record, so only the name is
					// shown. Otherwise, team 0 gets a label built from "Lv", the level looked up
					// from the comrade's experience, a space and the name. For example, level 12
					// gives a label like "Lv12 Name". A guild line with its emblem sprite is added
					// when a guild is set.
					if( comrade.Comrade_Sn != -1 )
					{
						var comrade_data = gm.GetComradeData(comrade.Comrade_Sn);
						if(comrade.TeamType == 0)
						{
							string level = Util.AppendString("Lv", SystemDataMgr.Instance.PlayerMgr.FindByExp(comrade_data.character_exp).Level, ' ', comrade.Comrade_Name);
							string guild = string.Empty;
							if(!string.IsNullOrEmpty(comrade.Guild))
								guild = Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(comrade.Emblem)), ' ', comrade.Guild);
							
							gauge.InitGauge(level, guild, comrade);
						}
						else
						{
							string guild = string.Empty;
							if(!string.IsNullOrEmpty(comrade.Guild))
								guild = Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(comrade.Emblem)), ' ', comrade.Guild);
							
							gauge.InitGauge(comrade.Comrade_Name, guild, comrade);
						}
					}
					else
					{
						gauge.InitGauge(comrade.Comrade_Name, string.Empty, comrade);
					}
					comrade_gauges.Add(comrade, gauge);
					go = null;
				}
			}
			else if( controller is ActorController )
			{
				var actor = controller as ActorController;
				if( actor != null )
				{ 
					GameObject go = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
					var control = information.AddPrefab(go);
					var gauge = control.GetComponent<ComradeGauge>();
					gauge.InitGauge(actor.Actor_Name, string.Empty, actor);
					comrade_gauges.Add(actor, gauge);
					go = null;
				}
			}
		}

		/// <summary>
		/// For the player this shows a floating damage number: floored physical damage, coloured by
		/// poison or explosion and otherwise by element, sized by element and ability, and scaled
		/// ×1.3 on critical hits. Other controllers route to their gauge.
		/// </summary>
		public override void UpdateHP(MoveController controller, Affect_Damage affect, Ability ability)
		{	
			if (controller is PlayerController)
			{
				// Cancelling the pending hide means every new hit restarts the full 1-second
				// display window.
				CancelInvoke("HidePlayerDamage");
				
				damage.IsVisible = true;
				damage.Text = Mathf.FloorToInt(affect.GetPhysicalDamage()).ToString();
				
				if( affect is Affect_Poison )
				{
					Util.SetAbnormalDamageColor(damage, AbnormalType.Poison);
				}
				else if ( affect is Affect_Explosion )
				{
					Util.SetAbnormalDamageColor(damage, AbnormalType.Explosion);
				}
				else
				{
					Util.SetElementDamageColor(damage,affect.Creator.ElementType);
				}
				
				Util.SetDamageSize(damage,affect.Creator.ElementType, ability);
				
				if( affect.IsCritical() )
					damage.TextScale *= 1.3f;

				tween.Reset();
				tween.Play();
				
				Invoke("HidePlayerDamage", 1);
			}
			else if (controller is BossController )
			{
				BossGauge gauge = null;
				if(boss_gauges.TryGetValue(controller, out gauge))
				{
					gauge.UpdateGauge(affect, ability);
				}
			}
			else if( controller is ComradeController || controller is ActorController )
			{
				// Comrades and actors share comrade_gauges, looked up by the same controller
				// instance InitHP stored.
				var comrade = controller as MonsterController;
				ComradeGauge gauge = null;
				if(comrade_gauges.TryGetValue(comrade, out gauge))
				{
					gauge.UpdateGauge(affect, ability);
				}	
			}
			else if (controller is MonsterController && controller.HP.IsAlive == true)
			{
				MonsterGauge gauge = null;
				// First damage creates the gauge: reuse a pooled one if any, otherwise instantiate
				// the prefab, then initialise and register it before updating.
				if (monster_gauges.TryGetValue(controller, out gauge) == false)
				{
					if (gauge_queue.Count > 0)
					{
						gauge = gauge_queue.Dequeue();
						gauge.gameObject.SetActive(true);
					}
					else
					{
						GameObject go = ResourcesMgr.LoadResource("UI/HUD/MonsterHP") as GameObject;
						var control = information.AddPrefab(go);
						gauge = control.GetComponent<MonsterGauge>();
						go = null;
					}
					gauge.InitGauge(controller as MonsterController);
					monster_gauges.Add(controller, gauge);
				}
				gauge.UpdateGauge(affect, ability);
			}
		}

		/// <summary>
		/// Bosses lose their toast entry. Comrade and actor gauges are only deactivated and not
		/// pooled. Monster gauges are deactivated and queued for reuse. A controller with no gauge
		/// is a no-op.
		/// </summary>
		public override void RemoveHP(MoveController controller)
		{
			if(controller is BossController)
			{
				BossGauge gauge = null;
				if(boss_gauges.TryGetValue(controller, out gauge))
				{
					bossHPList.RemoveToast(gauge.hp);
					boss_gauges.Remove(controller);
				}
			}
			else if( controller is ComradeController || controller is ActorController )
			{
				var comrade = controller as MonsterController;
				ComradeGauge gauge = null;
				if(comrade_gauges.TryGetValue(comrade, out gauge))
				{
					gauge.gameObject.SetActive(false);
					comrade_gauges.Remove(comrade);
				}	
			}
			else
			{
				MonsterController mController = controller as MonsterController;
				if (mController != null)
				{
					MonsterGauge gauge = null;
					if (monster_gauges.TryGetValue(controller, out gauge))
					{
						gauge_queue.Enqueue(gauge);
						gauge.gameObject.SetActive(false);
						
						monster_gauges.Remove(controller);
					}
				}	
			}
		}

		private void HidePlayerDamage()
		{
			damage.IsVisible = false;
		}
		
		public override void RefreshPotionCount()
		{
			potion_count.Text = gm.Recovery.ToString();
		}
		
		public override void SetPickerButton(dfButton btn)
		{
			picker_bone = btn.GetComponentInChildren<dfLabel>();
			picker_bone.IsVisible = false;
			base.SetPickerButton(btn);
		}
		
		public override void SetPortionLabel(dfLabel label)
		{
			potion_count = label;
			RefreshPotionCount();
		}

		/// <summary>
		/// Under 60 seconds the timer blinks and turns red. It is visible while time % 2 is at most
		/// 1 and hidden while it is above 1, so 58.4 shows and 59.5 hides.
		/// </summary>
		public void SetRemainTime(double time)
		{
			if(time < 60)
			{
				if((time % 2) > 1)
					timer.IsVisible = false;
				else
					timer.IsVisible = true;
				
				// Red rises as time runs out: 59.5 floors to 59, giving 135+1*2=137, while 0.3
				// floors to 0, giving 135+60*2=255, so 0–60 s maps to 135–255.
				float hex = (135 + (60 - Mathf.FloorToInt((float)time))*2);
				timer.Color = new Color32((byte)hex, 0, 0, 255);
				timer.BottomColor = new Color32((byte)hex, 95, 95, 255);
			}
			else
			{
				timer.Color = Color.white;
				timer.BottomColor = new Color32(95, 95, 95 , 255);	
			}
			
			timer.Text = Util.ConvertSimpleTimeString(time);
		}

		/// <summary>
		/// Rebuilds the drop list from the recorder's items on every pause, clearing old rows
		/// first. Each row's children are filled by name, and the grade colour is shared by Name
		/// and Grade. base.Pause runs only after the rows are built.
		/// </summary>
		protected override void Pause()
		{
			Util.AllRemoveChildControl(drop_items);
			GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
			int count = gm.Recorder.DropItems.Count;
			for (int i = 0; i < count; ++i)
			{
				ItemData data = gm.Recorder.DropItems[i];
				var control = drop_items.AddPrefab(prefab);
				SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
				UnityEngine.Color32 color = Util.GetItemGradeColor(item.Grade);
				
				int control_count = control.Controls.Count;
				for (int k = 0; k < control_count; ++k )
				{
					dfControl child = control.Controls[k];		
					switch( child.name )	
					{
						case "Name":
						{
							dfLabel label = child as dfLabel;
							label.Text = Util.LocalizedNameString(item.Localize);
							label.Color = color;
						}
						break;
						case "Count":
						{
							// Count is shown only for stackable items (MaxCount above 1); single
							// items hide the label.
							if( item.MaxCount > 1 )
							{
								dfLabel label = child as dfLabel;
								label.Text = string.Format(Util.LocalizedContentsString("COUNT"), data.item_count);
							}
							else
								child.IsVisible = false;
						}
						break;
						case "Icon":
						{
							dfSprite sprite = child as dfSprite;
							sprite.SpriteName = item.IconName;
						}
						break;
						case "IconBack":
						{
							dfSprite sprite = child as dfSprite;
							sprite.SpriteName = Util.GetItemRarityFrame(item.Rarity);
						}
						break;
						case "Grade":
						{
							dfLabel label = child as dfLabel;
							label.Text = Util.GetItemGradeString(item.Grade);
							label.Color = color;
						}
						break;
						case "Step":
						{
							// The upgrade step applies only to weapons and armour; every other
							// category hides the Step label.
							if( item.Category == ItemCategory.Weapon || item.Category == ItemCategory.Armor )
							{	
								child.IsVisible = true;
								dfLabel label = child as dfLabel;
								label.Text = Util.GetItemGradeStep(item.Step);
							}
							else
							{
								child.IsVisible = false;
							}
						}
						break;
						default:
						break;
					}
				}
			}
			
			prefab = null;
			
			base.Pause();
		}
		
		/// <summary>
		/// Clears the rows built in Pause so they are rebuilt fresh from the recorder the next
		/// time.
		/// </summary>
		protected override void Resume()
		{
			if(drop_items != null)
			{
				Util.AllRemoveChildControl(drop_items);
			}
			base.Resume();
		}
		
		/// <summary>
		/// Tints an existing gauge with the colour for the abnormal status. A plain monster has no
		/// gauge until it has taken damage, and a dead monster is skipped, so in those cases
		/// nothing changes.
		/// </summary>
		public override void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal)
		{
			if( controller is BossController )
			{
				BossGauge gauge = null;
				if(boss_gauges.TryGetValue(controller, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}
			}
			else if( controller is ComradeController )
			{
				var comrade = controller as ComradeController;
				ComradeGauge gauge = null;
				if(comrade_gauges.TryGetValue(comrade, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}	
			}
			else if( controller is ActorController )
			{
				var actor = controller as ActorController;
				ComradeGauge gauge = null;
				if(comrade_gauges.TryGetValue(actor, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}	
			}
			else if (controller is MonsterController && controller.HP.IsAlive == true)
			{
				MonsterGauge gauge = null;
				if(monster_gauges.TryGetValue(controller, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}	
			}
		}
	}
}
