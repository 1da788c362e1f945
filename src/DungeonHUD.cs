/*
 * Runs the dungeon HUD: a scene name built from the quest's localized text and quest level, a
 * blinking countdown, the bone price and balance, a potion counter, a floating number for player
 * damage, HP gauges, and a list of dropped items that is rebuilt on each pause. Gauges sit in
 * three dictionaries keyed by controller. InitHP makes boss, comrade and actor gauges, UpdateHP
 * makes monster gauges on first damage, and RemoveHP parks monster gauges in gauge_queue for
 * reuse. SetPickerButton must come before VisibleBoneIcon and HideBone, and SetPortionLabel before
 * RefreshPotionCount, since those calls set the labels that the later ones use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BMNet;
using UnityEngine;

namespace Ire
{
	public class DungeonHUD : PlayerHUD
	{
		public dfScrollPanel drop_items;
		public dfLabel timer;
		public dfLabel scene_name;
		public dfControl bone;
		public dfLabel bone_count;

		private dfLabel picker_bone;
		private dfLabel potion_count;

		/// <summary>
		/// Pool of hidden monster gauges: RemoveHP fills it, and UpdateHP drains it before
		/// instantiating another MonsterHP prefab.
		/// </summary>
		private Queue<MonsterGauge> gauge_queue = new Queue<MonsterGauge>();
		private Dictionary<MoveController, MonsterGauge> monster_gauges = new Dictionary<MoveController, MonsterGauge>();
		private Dictionary<MoveController, BossGauge> boss_gauges = new Dictionary<MoveController, BossGauge>();
		/// <summary>
		/// Comrade and actor gauges share this map, each keyed by its own controller.
		/// </summary>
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
		/// Shows the bone sprite with the BuyPrice of the item looked up by index, then the
		/// player's own bone total.
		/// </summary>
		public override void VisibleBoneIcon(int index)
		{
			picker_bone.IsVisible = true;
			picker_bone.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), SystemDataMgr.Instance.ItemMgr.Find(index, false).BuyPrice);

			VisibleBoneCount();
		}

		public void HideBone()
		{
			picker_bone.IsVisible = false;

			HideBoneCount();
		}

		/// <summary>
		/// The base hiding runs first, then both bone readouts are hidden.
		/// </summary>
		public override void HidePicker(Picker picker)
		{
			base.HidePicker(picker);

			HideBone();
		}

		protected override void Start()
		{
			base.Start();

			if (scene_name != null && GameMgr.game_data != null)
			{
				// The game data's Index is the localization key of a format string. Its argument
				// is the localized QUESTLEVEL key with the quest level appended, so level 3 looks
				// up QUESTLEVEL3. This step is skipped when scene_name or the game data is null.
				string text = Util.LocalizedNameString(GameMgr.game_data.Index.ToString());
				scene_name.Text = string.Format(text, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", gm.QuestLevel)));
			}
		}

		/// <summary>
		/// Waits for the base title coroutine to finish and adds no steps of its own.
		/// </summary>
		public override IEnumerator PlayTitle()
		{
			yield return StartCoroutine(base.PlayTitle());
		}

		/// <summary>
		/// A boss gets at most one gauge per controller. Comrade and actor entries go in through
		/// Dictionary.Add without a check, so a second call for the same controller throws.
		/// </summary>
		public override void InitHP(MoveController controller)
		{
			if (controller is BossController)
			{
				if (boss_gauges.ContainsKey(controller) == false)
				{
					GameObject go = ResourcesMgr.LoadResource("UI/HUD/BossHP") as GameObject;
					dfControl control = bossHPList.panel.AddPrefab(go);
					bossHPList.AddToast(control);
					BossGauge gauge = control.GetComponent<BossGauge>();
					MonsterController monctrl = controller as MonsterController;

					boss_gauges.Add(controller, gauge);
					gauge.InitGauge(monctrl);
				}
			}
			else if (controller is ComradeController)
			{
				ComradeController ctrl = controller as ComradeController;
				if (ctrl != null)
				{
					// Gauge Prefab Create
					GameObject go = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
					dfControl control = information.AddPrefab(go);
					ComradeGauge gauge = control.GetComponent<ComradeGauge>();
					// Comrades with a serial other than -1 get their stored data loaded. Best
					// friends are titled with a level derived from experience, such as "Lv12 Kai".
					// Any comrade with a guild set also gets an emblem-and-name guild line.
					if (ctrl.Comrade_Sn != -1L)
					{
						OtherCharacterData data = gm.GetComradeData(ctrl.Comrade_Sn);
						if (ctrl.TeamType == PkTeamType.EN_TEAM_BEST_FRIEND)
						{
							string title = Util.AppendString(
								"Lv",
								SystemDataMgr.Instance.PlayerMgr.FindByExp(data.character_exp).Level,
								' ',
								ctrl.Comrade_Name);
							string guild = !string.IsNullOrEmpty(ctrl.Guild) ? Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(ctrl.Emblem)), ' ', ctrl.Guild) : string.Empty;
							gauge.InitGauge(title, guild, ctrl);
						}
						else
						{
							string guild = !string.IsNullOrEmpty(ctrl.Guild) ? Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(ctrl.Emblem)), ' ', ctrl.Guild) : string.Empty;
							gauge.InitGauge(ctrl.Comrade_Name, guild, ctrl);
						}
					}
					else
					{
						gauge.InitGauge(ctrl.Comrade_Name, string.Empty, ctrl);
					}

					// Dictionary insert
					comrade_gauges.Add(ctrl, gauge);
				}
			}
			else if (controller is ActorController)
			{
				ActorController actorCtrl = controller as ActorController;
				if (actorCtrl != null)
				{
					// Gauge Prefab Create
					GameObject go = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
					dfControl control = information.AddPrefab(go);
					ComradeGauge gauge = control.GetComponent<ComradeGauge>();
					gauge.InitGauge(actorCtrl.Actor_Name, string.Empty, actorCtrl);

					// Dictionary insert
					comrade_gauges.Add(actorCtrl, gauge);
				}
			}
		}

		/// <summary>
		/// Player damage shows a floating number, while other controllers update their gauge. The
		/// boss, comrade and actor tests come before the last branch, which only takes live
		/// MonsterControllers.
		/// </summary>
		public override void UpdateHP(MoveController controller, Affect_Damage affect, Ability ability)
		{
			if (controller is PlayerController)
			{
				// The pending hide is dropped first, which keeps the number up one second after
				// the latest hit: hits at 0s and 0.4s hide it at 1.4s.
				CancelInvoke("HidePlayerDamage");
				damage.IsVisible = true;
				damage.Text = Mathf.FloorToInt(affect.GetPhysicalDamage()).ToString();

				if (affect is Affect_Poison)
				{
					Util.SetAbnormalDamageColor(damage, AbnormalType.Poison);
				}
				else if (affect is Affect_Explosion)
				{
					Util.SetAbnormalDamageColor(damage, AbnormalType.Explosion);
				}
				else
				{
					Util.SetElementDamageColor(damage, affect.Creator.ElementType);
				}

				Util.SetDamageSize(damage, affect.Creator.ElementType, ability);

				// Critical hits are scaled 1.3x on top of the size SetDamageSize chose, so this
				// must follow that call.
				if (affect.IsCritical())
				{
					damage.TextScale *= 1.3f;
				}

				tween.Reset();
				tween.Play();

				Invoke("HidePlayerDamage", 1f);
			}
			else if (controller is BossController)
			{
				BossGauge gauge = null;

				if (boss_gauges.TryGetValue(controller, out gauge))
				{
					gauge.UpdateGauge(affect, ability);
				}
			}
			else if (controller is ComradeController || controller is ActorController)
			{
				MonsterController monctrl = controller as MonsterController;
				ComradeGauge gauge = null;
				if (comrade_gauges.TryGetValue(monctrl, out gauge))
				{
					gauge.UpdateGauge(affect, ability);
				}
			}
			else if (controller is MonsterController && controller.HP.IsAlive)
			{
				MonsterGauge gauge = null;

				// On a monster's first damage, a pooled gauge is reactivated if the queue holds
				// one; only an empty queue loads a new MonsterHP prefab. Either way the gauge is
				// initialised and recorded before the update below.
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
						dfControl control = information.AddPrefab(go);
						gauge = control.GetComponent<MonsterGauge>();
					}

					gauge.InitGauge(controller as MonsterController);
					monster_gauges.Add(controller, gauge);
				}

				gauge.UpdateGauge(affect, ability);
			}
		}

		/// <summary>
		/// Boss gauges leave the toast list. Comrade and actor gauges are hidden and dropped.
		/// Monster gauges are hidden and queued for reuse by UpdateHP. Controllers with no gauge
		/// are ignored.
		/// </summary>
		public override void RemoveHP(MoveController controller)
		{
			if (controller is BossController)
			{
				BossGauge gauge = null;

				if (boss_gauges.TryGetValue(controller, out gauge))
				{
					bossHPList.RemoveToast(gauge.hp);
					boss_gauges.Remove(controller);
				}
			}
			else if (controller is ComradeController || controller is ActorController)
			{
				MonsterController monctrl = controller as MonsterController;
				ComradeGauge gauge = null;
				if (comrade_gauges.TryGetValue(monctrl, out gauge))
				{
					gauge.gameObject.SetActive(false);
					comrade_gauges.Remove(monctrl);
				}
			}
			else
			{
				MonsterController monctrl = controller as MonsterController;
				if (monctrl != null)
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

		/// <summary>
		/// Shows gm.Recovery as the potion count; potion_count stays null until SetPortionLabel
		/// runs.
		/// </summary>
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

		/// <summary>
		/// Keeps the label and fills it at once, so it never shows stale text.
		/// </summary>
		public override void SetPortionLabel(dfLabel label)
		{
			potion_count = label;
			RefreshPotionCount();
		}

		/// <summary>
		/// Under 60 seconds the timer blinks, hidden whenever the remainder after dividing the time
		/// by 2 is above 1, which holds 45.5 but not 44.5. It also turns red. From 60 seconds up it
		/// is white over grey.
		/// </summary>
		public void SetRemainTime(double time)
		{
			if (time < 60)
			{
				if (time % 2 > 1)
				{
					timer.IsVisible = false;
				}
				else
				{
					timer.IsVisible = true;
				}

				// Red grows by 2 for each whole second below 60: floor 59 gives 137, floor 0 gives
				// 255.
				float color = 135 + (60 - Mathf.FloorToInt((float)time)) * 2;

				timer.Color = new Color32((byte)(color), (byte)0, (byte)0, 255);
				timer.BottomColor = new Color32((byte)(color), 95, 95, 255);
			}
			else
			{
				timer.Color = Color.white;
				timer.BottomColor = new Color32(95, 95, 95, 255);
			}

			timer.Text = Util.ConvertSimpleTimeString(time);
		}

		/// <summary>
		/// Rebuilds the drop list from gm.Recorder.DropItems on every pause. Old rows are removed
		/// first so repeated pauses do not stack them. The RewardItem prefab is loaded once, and
		/// each row's children are filled by name from the item's table entry, with the name and
		/// grade tinted in the item's grade color.
		/// </summary>
		protected override void Pause()
		{
			Util.AllRemoveChildControl(drop_items);

			GameObject go = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;

			for (int i = gm.Recorder.DropItems.Count, ix = 0; ix < i; ++ix)
			{
				ItemData data = gm.Recorder.DropItems[ix];
				dfControl control = drop_items.AddPrefab(go);
				SDataItem dataItem = SystemDataMgr.Instance.ItemMgr.Find(data.item_index, false);
				Color32 grade = Util.GetItemGradeColor(dataItem.Grade);

				for (int ii = control.Controls.Count, iv = 0; iv < ii; ++iv)
				{
					dfControl childControl = control.Controls[iv];

					switch (childControl.name)
					{
						case "Name":
							{
								dfLabel label = childControl as dfLabel;
								label.Text = Util.LocalizedNameString(dataItem.Localize);
								label.Color = grade;
								break;
							}
						case "Count":
							{
								// Only stackable items, those with MaxCount above 1, show a count;
								// single-count items hide the label.
								if (dataItem.MaxCount > 1)
								{
									dfLabel label = childControl as dfLabel;
									label.Text = string.Format(Util.LocalizedContentsString("COUNT"), data.item_count);
								}
								else
								{
									childControl.IsVisible = false;
								}
								break;
							}
						case "Icon":
							{
								dfSprite icon = childControl as dfSprite;
								icon.SpriteName = dataItem.IconName;
								break;
							}
						case "IconBack":
							{
								dfSprite iconBack = childControl as dfSprite;
								iconBack.SpriteName = Util.GetItemRarityFrame(dataItem.Rarity);
								break;
							}
						case "Grade":
							{
								dfLabel grad = childControl as dfLabel;
								grad.Text = Util.GetItemGradeString(dataItem.Grade, 0);
								grad.Color = grade;
								break;
							}
						case "Step":
							{
								// Step text applies only to weapons and armor; every other
								// category hides it.
								if (dataItem.Category == ItemCategory.Weapon || dataItem.Category == ItemCategory.Armor)
								{
									childControl.IsVisible = true;
									dfLabel step = childControl as dfLabel;
									step.Text = Util.GetItemGradeStep(dataItem.Step);
								}
								else
								{
									childControl.IsVisible = false;
								}
								break;
							}
					}
				}
			}

			go = null;

			base.Pause();
		}

		/// <summary>
		/// Clears the drop list, when one is assigned, before the base resume runs.
		/// </summary>
		protected override void Resume()
		{
			if (drop_items != null)
			{
				Util.AllRemoveChildControl(drop_items);
			}

			base.Resume();
		}

		/// <summary>
		/// Tints an existing gauge for an abnormal status and never creates one, so an undamaged or
		/// dead monster is skipped.
		/// </summary>
		public override void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal)
		{
			if (controller is BossController)
			{
				BossGauge gauge = null;

				if (boss_gauges.TryGetValue(controller, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}
			}
			else if (controller is ComradeController)
			{
				ComradeController com = controller as ComradeController;
				ComradeGauge gauge = null;

				if (comrade_gauges.TryGetValue(com, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}
			}
			else if (controller is ActorController)
			{
				ActorController com = controller as ActorController;
				ComradeGauge gauge = null;

				if (comrade_gauges.TryGetValue(com, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}
			}
			else if (controller is MonsterController && controller.HP.IsAlive)
			{
				MonsterGauge gauge = null;

				if (monster_gauges.TryGetValue(controller, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}
			}
		}
	}
}
