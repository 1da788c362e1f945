/*
 * Drives the guild-raid heads-up display on top of PlayerHUD: a title, a remaining-time label that
 * reddens and blinks in the last minute, a running damage-contribution total, bone and potion
 * counters, and per-actor HP gauges. Gauges sit in three dictionaries keyed by controller. Boss
 * gauges are created in InitHP and stacked as toasts in bossHPList, and comrade gauges are created
 * in InitHP under information. Monster gauges are created lazily on first damage in UpdateHP and
 * recycled through a queue when RemoveHP retires them. Pause fills drop_items with one reward row
 * per recorded drop, and Resume empties it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BMNet;

namespace Ire
{
	public class GuildRaidHUD : PlayerHUD
	{
		public dfScrollPanel drop_items;
		/// <summary>
		/// Pool of monster gauges that RemoveHP has deactivated; UpdateHP takes from here before
		/// loading a new MonsterHP prefab.
		/// </summary>
		private Queue<MonsterGauge> gauge_queue = new Queue<MonsterGauge>();
		
		/// <summary>
		/// Live monster gauges by controller; an entry exists only between a monster's first damage
		/// in UpdateHP and its RemoveHP.
		/// </summary>
		private Dictionary< MoveController, MonsterGauge >	monster_gauges = new Dictionary<MoveController,  MonsterGauge >();
		
		/// <summary>
		/// Boss gauges are removed from bossHPList, not pooled; comrade gauges are only deactivated
		/// when removed.
		/// </summary>
		private Dictionary< MoveController, BossGauge >	boss_gauges = new Dictionary<MoveController, BossGauge>();
		private Dictionary< MoveController, ComradeGauge >	comrade_gauges = new Dictionary<MoveController, ComradeGauge>();

		public dfLabel timer;
		public dfLabel scene_name;
		public dfControl bone;
		public dfLabel bone_count;
		public dfLabel contribution;
		
		/// <summary>
		/// Label inside the picker button, found in SetPickerButton; while it is null the bone-icon
		/// methods show nothing.
		/// </summary>
		private dfLabel picker_bone;
		private dfLabel potion_count;

		/// <summary>
		/// Acts only when game data is loaded: the Title child gets the quest's localized name
		/// format filled with the localized QUESTLEVEL string for the current level, and the Goal
		/// child is hidden; other children are left alone.
		/// </summary>
		protected override void SetTitle()
		{
			if(GameMgr.game_data != null)
			{
				int count = titlePanel.Controls.Count;
				for( int i=0; i<count; ++i )
				{
					dfControl control = titlePanel.Controls[i];
					switch( control.name )
					{
					case "Title" :
						{
							dfLabel label = control as dfLabel;
							string localizeString = Util.LocalizedNameString( GameMgr.game_data.Index.ToString() );
							label.Text = string.Format( localizeString, Util.LocalizedNameString( Util.AppendString( "QUESTLEVEL", gm.QuestLevel ) ) );
						}
						break;
					case "Goal" :
						{
							control.IsVisible = false;
						}
						break;
					}
				}
			}
		}
		
		protected override void Update()
		{
			// Refreshed every frame from the recorder's total damage, floored before number
			// formatting, so 1234.9 shows as 1234.
			contribution.Text = Util.ConvertNumberForm( Mathf.FloorToInt( gm.Recorder.GetTotalAttackDamage() ) );
			base.Update();
		}
		
		public override IEnumerator PlayTitle()
		{
			yield return StartCoroutine(base.PlayTitle());
		}

		private void VisibleBoneCount()
		{
			bone.IsVisible = true;
			bone_count.Text = Util.ConvertNumberForm( Player.Instance.Bone );
		}
		
		public override void RefreshBoneCount()
		{
			bone_count.Text = Util.ConvertNumberForm( Player.Instance.Bone );
		}
		
		private void HideBoneCount()
		{
			bone.IsVisible = false;
		}

		public override void VisibleBoneIcon(int index)
		{
			if( picker_bone != null )
			{
				picker_bone.IsVisible = true;
				// Shows the bone sprite followed by the buy price of the item at index, then
				// reveals the player's bone total as well.
				picker_bone.Text = Util.SpriteMarkup("Icon_Bone") + SystemDataMgr.Instance.ItemMgr.Find( index, false ).BuyPrice.ToString();
				VisibleBoneCount();
			}
		}

		public void HideBone()
		{
			if( picker_bone != null )
			{
				picker_bone.IsVisible = false;
			}
			HideBoneCount();
		}

		public override void HidePicker(Picker picker)
		{
			base.HidePicker(picker);
			// Hiding the picker also hides the price and bone total that VisibleBoneIcon showed.
			HideBone();
		}
		
		public override void InitHP( MoveController controller )
		{
			if( controller is BossController )
			{
				// A repeated InitHP for the same boss is ignored, so a boss gets at most one
				// gauge.
				if( !boss_gauges.ContainsKey( controller) )
				{
					GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/BossHP") as GameObject;
					
					dfControl component = bossHPList.panel.AddPrefab( prefab );
					bossHPList.AddToast( component );
					BossGauge gauge = component.GetComponent<BossGauge>();
					MonsterController monster = controller as MonsterController;
					
					boss_gauges.Add( controller, gauge );
					gauge.InitGauge( monster );
				}
			}
			else if( controller is ComradeController )
			{
				ComradeController comrade = controller as ComradeController;

				if( comrade != null )
				{
					GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
					
					dfControl component = information.AddPrefab( prefab );
					ComradeGauge gauge = component.GetComponent<ComradeGauge>();
					// With a serial of -1 no comrade data is fetched and the gauge shows the bare
					// name with no guild line.
					if( comrade.Comrade_Sn != -1L )
					{
						OtherCharacterData data = gm.GetComradeData( comrade.Comrade_Sn );
					
						if( comrade.TeamType == TeamType.MYTEAM )
						{
							// Own-team comrades get "Lv", their level looked up from experience, a
							// space and the name; others show only the name. Both show the emblem
							// sprite and guild name when a guild is set.
							string name = Util.AppendString( "Lv", SystemDataMgr.Instance.PlayerMgr.FindByExp(data.character_exp).Level, ' ', comrade.Comrade_Name );
							string guild = !string.IsNullOrEmpty( comrade.Guild ) ? Util.AppendString( Util.SpriteMarkup( Util.GetGuildEmblem( comrade.Emblem ) ), ' ', comrade.Guild ) : string.Empty;
							gauge.InitGauge( name, guild, comrade );
						}
						else
						{
							string guild = !string.IsNullOrEmpty( comrade.Guild ) ? Util.AppendString( Util.SpriteMarkup( Util.GetGuildEmblem( comrade.Emblem ) ), ' ', comrade.Guild ) : string.Empty;
							gauge.InitGauge( comrade.Comrade_Name, guild, comrade );
						}
					}
					else
					{
						gauge.InitGauge( comrade.Comrade_Name, string.Empty, comrade );
					}
					
					// There is no ContainsKey check here, and Dictionary.Add throws on a repeated
					// key, so InitHP must run once per comrade.
					comrade_gauges.Add( comrade, gauge );
				}
			}
		}
		
		public override void UpdateHP( MoveController controller, Affect_Damage affect, Ability ability )
		{
			// Nothing happens while the HUD object is inactive, so a monster hit then gets no
			// gauge until a later hit.
			if( hud.activeSelf )
			{	
				if( controller is PlayerController )
				{
					// Cancelling the pending hide lets each new hit restart the one-second display
					// instead of being cut short by an earlier hit's timer.
					CancelInvoke("HidePlayerDamage");
					damage.IsVisible = true;
					damage.Text = Mathf.FloorToInt( affect.GetPhysicalDamage() ).ToString();

					if( affect is Affect_Poison )
					{
						Util.SetAbnormalDamageColor( damage, AbnormalType.Poison );
					}
					else if( affect is Affect_Explosion )
					{
						Util.SetAbnormalDamageColor( damage, AbnormalType.Explosion );
					}
					else
					{
						Util.SetElementDamageColor( damage, affect.Creator.ElementType );
					}

					Util.SetDamageSize( damage, affect.Creator.ElementType, ability );
					// SetDamageSize sets the size first, so the critical 1.3x multiplies that
					// fresh size rather than a value left from an earlier hit.
					if( affect.IsCritical() )
					{
						damage.TextScale *= 1.3f;
					}
					tween.Reset();
					tween.Play();
					Invoke("HidePlayerDamage", 1.0f);
				}
				else
				if( controller is BossController )
				{
					BossGauge gauge = null;
					if( boss_gauges.TryGetValue( controller, out gauge ) )
					{
						gauge.UpdateGauge( affect, ability );
					}
				}
				else
				if( controller is ComradeController ) // only comrade
				{
					ComradeController comrade = controller as ComradeController;
					
					ComradeGauge gauge = null;
					if( comrade_gauges.TryGetValue( comrade, out gauge ) )
					{
						gauge.UpdateGauge( affect, ability );
					}
				}
				else
				if( controller is MonsterController && controller.HP.IsAlive )
				{
					MonsterGauge gauge = null;
					if( !monster_gauges.TryGetValue( controller, out gauge ) )
					{
						// A pooled gauge is reactivated and re-initialized for the new monster;
						// the prefab is loaded only when the pool is empty.
						if( gauge_queue.Count > 0 )
						{
							gauge = gauge_queue.Dequeue();
							gauge.gameObject.SetActive(true);
						}
						else
						{
							GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/MonsterHP") as GameObject;
							
							dfControl component = information.AddPrefab( prefab );
							gauge = component.GetComponent<MonsterGauge>();
						}
						
						gauge.InitGauge( controller as MonsterController );
						monster_gauges.Add( controller, gauge );
					}
					
					gauge.UpdateGauge( affect, ability );
				}
			}
		}
		
		public override void RemoveHP( MoveController controller )
		{
			// Bosses lose their toast, comrades have their gauge deactivated, and monster gauges
			// return to gauge_queue for reuse; controllers without a gauge are ignored.
			if( controller is BossController )
			{
				BossGauge gauge = null;
				if( boss_gauges.TryGetValue( controller, out gauge ) )
				{
					// The gauge's hp control is the handle bossHPList uses for the toast added in
					// InitHP.
					bossHPList.RemoveToast( gauge.hp );
					boss_gauges.Remove( controller );
				}
			}
			else
			if( controller is ComradeController ) // only comrade
			{
				ComradeController comrade = controller as ComradeController;
				
				ComradeGauge gauge = null;
				if( comrade_gauges.TryGetValue( comrade, out gauge ) )
				{
					gauge.gameObject.SetActive(false);
					comrade_gauges.Remove( comrade );
				}
			}
			else
			{
				MonsterController monster = controller as MonsterController;
				if( monster != null )
				{
					MonsterGauge gauge = null;
					if( monster_gauges.TryGetValue( controller, out gauge ) )
					{
						gauge_queue.Enqueue(gauge);
						gauge.gameObject.SetActive(false);
						monster_gauges.Remove( controller );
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
			// Reads gm.Recovery into the label stored by SetPortionLabel, which has to run first.
			potion_count.Text = gm.Recovery.ToString();
		}
		
		public override void SetPickerButton( dfButton btn )
		{
			// The first label under the button becomes picker_bone, hidden until VisibleBoneIcon
			// shows a price.
			picker_bone = btn.GetComponentInChildren<dfLabel>();
			picker_bone.IsVisible = false;
			
			base.SetPickerButton(btn);
		}
		
		public override void SetPortionLabel( dfLabel label )
		{
			potion_count = label;
			RefreshPotionCount();
		}
		
		public void SetRemainTime( double time )
		{
			// In the last minute the label blinks on a two-second period: 45.5 % 2 = 1.5 hides it,
			// 44.5 % 2 = 0.5 shows it.
			if( time < 60.0d )
			{
				if( time % 2.0f > 1.0f )
				{
					timer.IsVisible = false;
				}
				else
				{
					timer.IsVisible = true;
				}
		
				// Red rises as time runs out: 59.5 floors to 59, giving 135 + 1 * 2 = 137; at 0 it
				// reaches 135 + 60 * 2 = 255.
				float color = 135 + (60 - Mathf.FloorToInt( (float)time ) ) * 2;
				timer.Color = new Color32( (byte)color, 0,0,255);
				timer.BottomColor = new Color32( (byte)color,(byte)95,(byte)95,255 );
			}
			else
			{
				timer.Color = Color.white;
				timer.BottomColor = new Color32( 95, 95, 95, 255 );
			}
			timer.Text = Util.ConvertSimpleTimeString( time );
		}

		protected override void Pause()
		{
			// Clearing first keeps repeated pauses from stacking duplicate reward rows.
			Util.AllRemoveChildControl( drop_items );

			GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;

			int count = gm.Recorder.DropItems.Count;
			for( int i=0; i<count; ++i)
			{
				ItemData data = gm.Recorder.DropItems[i];
				
				dfControl control = drop_items.AddPrefab( prefab );
				SDataItem item = SystemDataMgr.Instance.ItemMgr.Find( data.item_index, false );
				var color = Util.GetItemGradeColor( item.Grade );
				
				int controlCount = control.Controls.Count;
				for( int j=0; j<controlCount; ++j)
				{
					dfControl child = control.Controls[j];
					
					switch( child.name )
					{
					case "Name":
						{
							dfLabel label = child as dfLabel;
							label.Text = Util.LocalizedNameString( item.Localize );
							label.Color = color;
						}
						break;
					case "Count":
						{
							// The count shows only for stackable items (MaxCount above 1); single
							// items hide the child.
							if( item.MaxCount > 1 )
							{
								dfLabel label = child as dfLabel;
								label.Text = string.Format( Util.LocalizedContentsString( "COUNT"), data.item_count );
							}
							else
							{
								child.IsVisible = false;
							}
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
							sprite.SpriteName = Util.GetItemRarityFrame( item.Rarity );
						}
						break;
					case "Grade":
						{
							dfLabel label = child as dfLabel;
							label.Text = Util.GetItemGradeString( item.Grade );
							label.Color = color;
						}
						break;
					case "Step":
						{
							// The step label is shown only for weapons and armor and hidden for
							// every other category.
							if( item.Category == ItemCategory.WEAPON || item.Category == ItemCategory.ARMOR )
							{
								child.IsVisible = true;
								dfLabel label = child as dfLabel;
								label.Text = Util.GetItemGradeStep( item.Step );
							}
							else
							{
								child.IsVisible = false;
							}
						}
						break;
					}
				}
			}
			
			prefab = null;
			
			base.Pause();
		}
		
		protected override void Resume()
		{
			// Empties the reward list built in Pause before the base resume.
			if( drop_items != null )
			{
				Util.AllRemoveChildControl( drop_items );
			}
			
			base.Resume();
		}

		public override void AbnormalMonsterHPGauge( MoveController controller, AbnormalType abnormal )
		{
			// Only boss gauges take the abnormal-state color; other controllers are ignored here.
			if( controller is BossController )
			{
				BossGauge gauge = null;
				if( boss_gauges.TryGetValue( controller, out gauge ) )
				{
					gauge.SetGaugeColor( Util.GetAbnormalHPColor( abnormal ) );
				}
			}
		}
	}
}
