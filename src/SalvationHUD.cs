/*
 * A HUD for salvation scenes that tracks only comrade HP gauges. It sets the scene name, reuses
 * the same localized name for the title and hides the Goal label. It shows the player's floating
 * damage number and creates, updates, recolours and deactivates comrade gauges keyed by
 * controller. Bosses, actors and monsters pass through every override without effect.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	public class SalvationHUD : PlayerHUD
	{
		public dfLabel scene_name;
		/// <summary>
		/// Keyed by the comrade controller instance; InitHP adds the gauge, and UpdateHP,
		/// AbnormalMonsterHPGauge and RemoveHP look it up by that key.
		/// </summary>
		private Dictionary<MoveController, ComradeGauge> comrade_gauges = new Dictionary<MoveController, ComradeGauge>();
		
		protected override void Start()
		{
			base.Start();

			if( scene_name != null && GameMgr.game_data != null )
			{
				string str = Util.LocalizedNameString(GameMgr.game_data.Index.ToString());
				scene_name.Text = string.Format(str, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", gm.QuestLevel)));
			}
		}

		/// <summary>
		/// Replaces the base title: "Title" gets the localized scene name formatted with the
		/// quest-level name, "Goal" is hidden, and other children are untouched.
		/// </summary>
		protected override void SetTitle()
		{
			if( GameMgr.game_data != null )
			{
				int count = titlePanel.Controls.Count;
				for( int i = 0; i < count; ++i )
				{
					dfControl control = titlePanel.Controls[i];
					switch( control.name )
					{
						case "Title":
						{
							dfLabel label = control as dfLabel;
							string str = Util.LocalizedNameString(GameMgr.game_data.Index.ToString());
							label.Text = string.Format(str, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", gm.QuestLevel)));
						}
						break;
						case "Goal":
						{
							control.IsVisible = false;
						}
						break;		
						
					}
				}	
			}
		}
		
		
		public override void InitHP(MoveController controller)
		{
			if( controller is ComradeController )
			{
				var comrade = controller as ComradeController;
				if( comrade != null )
				{ 
					GameObject go = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
					var control = information.AddPrefab(go);
					var gauge = control.GetComponent<ComradeGauge>();
					// Comrades with a record show no level prefix here, only the name plus a guild
					// line with emblem when a guild is set. Comrade_Sn of -1 gets the name alone.
					if( comrade.Comrade_Sn != -1 )
					{
						
							string guild = string.Empty;
							if(!string.IsNullOrEmpty(comrade.Guild))
								guild = Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(comrade.Emblem)), ' ', comrade.Guild);
							
							gauge.InitGauge(comrade.Comrade_Name, guild, comrade);
					}
					else
					{
						gauge.InitGauge(comrade.Comrade_Name, string.Empty, comrade);
					}
					// Dictionary.Add throws if the same comrade is initialised twice, so each
					// comrade must reach InitHP only once.
					comrade_gauges.Add(comrade, gauge);
					go = null;
				}
			}
		}

		/// <summary>
		/// The player popup restarts its 1-second hide timer on each hit and scales ×1.3 on
		/// critical hits. Only comrades besides the player have gauges to update.
		/// </summary>
		public override void UpdateHP(MoveController controller, Affect_Damage affect, Ability ability )
		{	
			if (controller is PlayerController)
			{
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
				
				Util.SetDamageSize(damage,affect.Creator.ElementType,ability);
				
				if( affect.IsCritical() )
					damage.TextScale *= 1.3f;

				tween.Reset();
				tween.Play();
				
				Invoke("HidePlayerDamage", 1);
			}
			else if(controller is ComradeController )
			{
				var comrade = controller as ComradeController;
				ComradeGauge gauge = null;
				if(comrade_gauges.TryGetValue(comrade, out gauge))
				{
					gauge.UpdateGauge(affect, ability);
				}	
			}
		}
		
		/// <summary>
		/// The gauge is only deactivated and stays under the information panel, and the dictionary
		/// entry is dropped so later updates are ignored.
		/// </summary>
		public override void RemoveHP(MoveController controller)
		{
			if( controller is ComradeController )
			{
				var comrade = controller as ComradeController;
				ComradeGauge gauge = null;
				if(comrade_gauges.TryGetValue(comrade, out gauge))
				{
					gauge.gameObject.SetActive(false);
					comrade_gauges.Remove(comrade);
				}	
			}
		}
		
		private void HidePlayerDamage()
		{
			damage.IsVisible = false;
		}
		
		public override void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal)
		{
			
			if( controller is ComradeController )
			{
				var comrade = controller as ComradeController;
				ComradeGauge gauge = null;
				if(comrade_gauges.TryGetValue(comrade, out gauge))
				{
					gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
				}	
			}
		}
	}
}
