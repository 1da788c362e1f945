/*
 * Drives the plunder-mode HUD on top of PlayerHUD: the title, a remaining-time label that blinks
 * and reddens in the final minute, a three-slot shield display, HP gauges for comrades and plunder
 * targets, and kill messages. Comrade gauges are created under information and deactivated on
 * removal. PlunderController gauges are created once per controller in bossHPList and removed as
 * toasts. CauseOfDeath turns a death into a localized toast chosen by what created the killing
 * affect and by the victim's team.
 */
using System.Collections.Generic;
using UnityEngine;

using BMNet;

namespace Ire
{
	public class PlunderHUD : PlayerHUD
	{
		public dfLabel timer;
		
		protected Dictionary< MoveController, ComradeGauge >	comrade_gauges = new Dictionary<MoveController, ComradeGauge>();
		public dfControl shield;
		
		/// <summary>
		/// Gauges for PlunderController targets, kept as toasts in bossHPList and keyed by
		/// controller.
		/// </summary>
		private Dictionary< MoveController, PlunderGauge > stone_gagues = new Dictionary<MoveController, PlunderGauge>();

		/// <summary>
		/// Same as the guild-raid title: the localized quest-name format is filled with the quest
		/// level and the Goal child is hidden; skipped when no game data is loaded.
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

		public override void SetPickerButton( dfButton btn )
		{
			base.SetPickerButton(btn);
		}

		public override void InitHP( MoveController controller )
		{
			if( controller is ComradeController )
			{
				ComradeController comrade = controller as ComradeController;
				
				if( comrade != null )
				{
					GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
					
					dfControl component = information.AddPrefab( prefab );
					ComradeGauge gauge = component.GetComponent<ComradeGauge>();
					// A serial of -1 skips the data lookup, leaving only the name on the gauge.
					if( comrade.Comrade_Sn != -1L )
					{
						OtherCharacterData data = gm.GetComradeData( comrade.Comrade_Sn );
						
						// Own-team comrades get "Lv", a level found from their experience, and
						// their name; every comrade with a guild also gets the emblem sprite and
						// guild name.
						if( comrade.TeamType == TeamType.MYTEAM )
						{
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
					
					// Dictionary.Add throws on a repeated key, so each comrade must be initialized
					// once; the plunder branch below checks first instead.
					comrade_gauges.Add( comrade, gauge );
				}
			}
			else
			if( controller is PlunderController )
			{
				if( !stone_gagues.ContainsKey( controller ) )
				{
					GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/PlunderHP") as GameObject;
					
					dfControl component = bossHPList.panel.AddPrefab( prefab );
					bossHPList.AddToast( component );
					PlunderGauge gauge = component.GetComponent<PlunderGauge>();
					PlunderController stone  = controller as PlunderController;
					
					stone_gagues.Add( controller, gauge );
					gauge.InitGauge( stone );
				}
			}
		}
		
		public override void UpdateHP( MoveController controller, Affect_Damage affect, Ability ability )
		{
			// The player gets a floating damage number rather than a gauge; the pending hide is
			// cancelled first so each hit keeps the number up for a full second.
			if( controller is PlayerController )
			{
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
				// Critical hits scale the size just set by SetDamageSize by 1.3.
				if( affect.IsCritical() )
				{
					damage.TextScale *= 1.3f;
				}
				tween.Reset();
				tween.Play();
				Invoke("HidePlayerDamage", 1.0f);
			}
			else
			if( controller is ComradeController )
			{
				ComradeController comrade = controller as ComradeController;
				
				ComradeGauge gauge = null;
				if( comrade_gauges.TryGetValue( comrade, out gauge ) )
				{
					gauge.UpdateGauge( affect, ability );
				}
			}
			else
			if( controller is PlunderController)
			{
				PlunderGauge gauge = null;
				if( stone_gagues.TryGetValue( controller, out gauge ) )
				{
					gauge.UpdateGauge( affect, ability );
				}
			}
		}
		
		public override void RemoveHP( MoveController controller )
		{
			// Comrade gauges are only deactivated, while plunder gauges are taken out of
			// bossHPList; other controllers are ignored.
			if( controller is ComradeController )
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
			if( controller is PlunderController)
			{
				PlunderGauge gauge = null;
				if( stone_gagues.TryGetValue( controller, out gauge ) )
				{
					bossHPList.RemoveToast( gauge.hp );
					stone_gagues.Remove( controller );
				}
			}
		}
		
		private void HidePlayerDamage()
		{
			damage.IsVisible = false;
		}
		
		/// <summary>
		/// Shows the first shield slots and hides the rest, playing the cancel-shield particle only
		/// on the first hidden slot and only when the count is not 3. For shield = 1, slot 1 is
		/// shown, slots 2 and 3 are hidden and the particle plays on slot 2; for 3, all are shown
		/// and no particle plays. The shield control needs at least three children.
		/// </summary>
		public void SetShields( int shield )
		{
			bool fromEffect = false;
			if( shield != 3 )
			{
				fromEffect = true;
			}

			for( int i=1;i<=3; ++i )
			{
				if( i <= shield )
				{
					this.shield.Controls[i-1].IsVisible = true;
				}
				else
				{
					dfControl control = this.shield.Controls[i-1];
					control.IsVisible = false;
			
					if( fromEffect )
					{
						fromEffect = false;

						Util.PlayParticle("Particle/UI/Plunder_CancelShield_01", control.CachedTransform);
					}
				}
			}
		}
		
		/// <summary>
		/// Retry does nothing in this mode; the base behavior is replaced by an empty body.
		/// </summary>
		public override void RetryGame()
		{
		}
		
		/// <summary>
		/// Same countdown styling as the guild raid: a blink on a two-second period and red rising
		/// from 137 at 59.x seconds to 255 at zero, with white above a minute.
		/// </summary>
		public void SetRemainTime( double time )
		{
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
		
		/// <summary>
		/// Only comrade gauges take the abnormal-state color here; plunder gauges keep theirs.
		/// </summary>
		public override void AbnormalMonsterHPGauge( MoveController controller, AbnormalType abnormal )
		{
			if( controller is ComradeController )
			{
				ComradeController comrade = controller as ComradeController;
				
				ComradeGauge gauge = null;
				if( comrade_gauges.TryGetValue( comrade, out gauge ) )
				{
					gauge.SetGaugeColor( Util.GetAbnormalHPColor( abnormal ) );
				}
			}
		}

		/// <summary>
		/// Observing hides every input control and the gauge; leaving observe mode shows them
		/// again, passing false to each Visible call.
		/// </summary>
		public override void SetObserveMode(bool observe)
		{
			if( observe )
			{
				HideAttack1Control();
				HideAttack2Control();
				HideEvadeControl();
				HideGuardControl();
				HideMoveControl();
				HideSkillControl();

				HideGauge();
			}
			else
			{
				VisibleAttack1Control(false);
				VisibleAttack2Control(false);
				VisibleEvadeControl(false);
				VisibleGuardControl(false);
				VisibleMoveControl(false);
				VisibleSkillControl(false);

				VisibleGauge();
			}
		}

		public override void CauseOfDeath( MoveController death, Affect affect )
		{
			// Only comrade or player deaths produce a toast; any other victim returns early.
			string deathStr = string.Empty;
			if( death is ComradeController)
			{
				ComradeController comrade = death as ComradeController;
				deathStr = comrade.Comrade_Name;
			}
			else
			if( death is PlayerController )
			{
				deathStr = Player.Instance.Name;
			}
			
			if( string.IsNullOrEmpty( deathStr ) )
			{
				return;
			}
			
			// The bomb check comes first and looks at the affect's creator, so an affect created
			// by a bomb gets the drum message before its own type is considered.
			if( affect.Creator is BombController )
			{
				string toast = string.Empty;
				if( death.TeamType == TeamType.MYTEAM )
				{
					toast = string.Format( Util.LocalizedContentsString("DRUMKILLBYMYTEAM"), deathStr);
				}
				else
				{
					toast = string.Format( Util.LocalizedContentsString("DRUMKILLBYCORRUPT"), deathStr);
				}
				
				AddToast( toast );
			}
			else
			if( affect is Affect_Fall )
			{
				string toast = string.Empty;
				if( death.TeamType == TeamType.MYTEAM )
				{
					toast = string.Format( Util.LocalizedContentsString("FALLKILLBYMYTEAM"), deathStr);
				}
				else
				{
					toast = string.Format( Util.LocalizedContentsString("FALLKILLBYCORRUPT"), deathStr);
				}
				
				AddToast( toast );
			}
			else
			if( affect is Affect_Poison )
			{
				string toast = string.Empty;
				if( death.TeamType == TeamType.MYTEAM )
				{
					toast = string.Format( Util.LocalizedContentsString("POISONKILLBYMYTEAM"), deathStr);
				}
				else
				{
					toast = string.Format( Util.LocalizedContentsString("POISONKILLBYCORRUPT"), deathStr);
				}
				
				AddToast( toast );
			}
			else
			{
				// Self-inflicted kills produce no message.
				if( affect.Creator == death ) return;
				
				if( affect.Creator is ComradeController )
				{
					ComradeController attacker = affect.Creator as ComradeController;
					string toast = string.Empty;
					// The key is picked opposite to the victim's team: a MYTEAM victim gives
					// ATTACKKILLBYCORRUPT, any other team ATTACKKILLBYMYTEAM, each filled with the
					// attacker's name and then the victim's.
					if( death.TeamType == TeamType.MYTEAM )
					{
						toast = string.Format( Util.LocalizedContentsString("ATTACKKILLBYCORRUPT"), attacker.Comrade_Name ,deathStr);
					}
					else
					{
						toast = string.Format( Util.LocalizedContentsString("ATTACKKILLBYMYTEAM"), attacker.Comrade_Name ,deathStr);
					}
					
					AddToast( toast );
				}
				else
				if( affect.Creator is PlayerController )
				{
					string toast = string.Empty;
					toast = string.Format( Util.LocalizedContentsString("ATTACKKILLBYMYTEAM"), Player.Instance.Name, deathStr);
					
					AddToast( toast );
				}
			}
		}
	}
}
