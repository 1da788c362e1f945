/*
 * Lists the crack entries of one difficulty, merging static crack definitions with the live crack
 * records held by CrackSection. Each definition becomes one row. A definition with a live record
 * gets a prefab chosen by that record's status; one without gets the standby prefab. Row buttons
 * are bound to CrackSection actions. Rows whose remaining time is positive are registered for a
 * one-second countdown coroutine. When a timer runs out, the coroutine either rebuilds the list or
 * fetches a fresh crack list from the server. Unselect drops the timers and stops the coroutine,
 * and Clear unloads cached boss portraits.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Ire
{
public class CrackTabControl : TabControl
{
	#region Member Variable
	/// <summary>
	/// Only definitions whose Difficulty equals this value are listed.
	/// </summary>
	public int												difficulty = 1;

	private CrackSection									crackSection;

	/// <summary>
	/// Boss portrait textures keyed by resource path, so repeated bosses load once. Clear unloads
	/// every entry.
	/// </summary>
	private Dictionary<string, Texture2D>				profiles = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Pairs each live crack record with the label showing its remaining time. Filled in SetList
	/// and emptied in Unselect.
	/// </summary>
	private Dictionary<BMNet.CrackData, dfLabel>	crack_timer = new Dictionary<BMNet.CrackData, dfLabel>();
	#endregion

	#region Constructor
	#endregion

	#region Delegate
	#endregion

	#region Virtual Method
	public override void Wake()
	{
		if ( crackSection == null )
		{
			crackSection = GameObject.FindObjectOfType<CrackSection>();
		}

		base.Wake();
	}
	#endregion

	#region Method
	#endregion

	#region Event Handler
	/// <summary>
	/// Order matters: the section is told which tab is active before the list is built from its
	/// data.
	/// </summary>
	public override void Select()
	{
		base.Select();

		crackSection.SelectTab( this );

		SetList();
	}
	/// <summary>
	/// The timers are dropped and the coroutine stopped so that no countdown keeps writing to rows
	/// of an unselected tab.
	/// </summary>
	public override void Unselect()
	{
		// 여기 타이머 리스트를 다 지움.
		crack_timer.Clear();
		base.Unselect();

		StopAllCoroutines();
	}
	protected void SetList()
	{
		// Live records keyed by crack index. A playing crack whose end time has reached zero is
		// left out, so its definition is shown as not yet summoned. Two records with the same
		// index would make Add throw.
		Dictionary<int, BMNet.CrackData> crack_dict = new Dictionary<int, BMNet.CrackData>();

		for ( int i = 0, n = crackSection.Cracks.Count; i < n; ++i )
		{
			BMNet.CrackData data = crackSection.Cracks[ i ];
			if ( data.status_type != BMNet.CrackStatusType.DT_PLAY || data.play_end_sec > 0 )
			{
				crack_dict.Add( data.crack_index, data );
			}
		}

		// Local copy of the tutorial flag. It is cleared after the first Summon overlay, so only
		// one row in the whole list gets it.
		bool tutorial = CampMgr.Instance.IsTutorial;
		
		List<SDataCrack> dataList = SystemDataMgr.Instance.CrackMgr.dataList;

		for ( int i = 0, n = dataList.Count; i < n; ++i )
		{
			SDataCrack data = dataList[ i ];
			
			if ( data.Difficulty != difficulty ) continue;

			// The boss portrait comes from the monster named as boss of the crack's quest at level
			// 1.
			SDataQuest quest = SystemDataMgr.Instance.QuestMgr.Find( data.Index, 1 );

			SDataMonster monster = SystemDataMgr.Instance.MonsterMgr.Find( quest.Boss );

			// True while the required quest level is not yet cleared. In that case the action
			// buttons are hidden and the "Terms" label showing the requirement is made visible.
			bool find = !Util.IsClearedQuest( data.QuestIndex, data.QuestLevel );

			BMNet.CrackData questData = null;
			if ( crack_dict.TryGetValue( data.Index, out questData ) )
			{
				GameObject prefab1 = ResourcesMgr.LoadResource( "UI/Camp/StandbyCrackList" ) as GameObject;
				GameObject prefab2 = ResourcesMgr.LoadResource( "UI/Camp/ShareCrackList" ) as GameObject;
				GameObject prefab3 = ResourcesMgr.LoadResource( "UI/Camp/InTheRiftCrackList" ) as GameObject;

				GameObject use = null;
				// Waiting cracks use the share layout and playing cracks the in-rift layout,
				// except in the tutorial, where both fall back to standby. Ready cracks always use
				// standby. Any other status leaves use as null.
				switch ( questData.status_type )
				{
				case BMNet.CrackStatusType.DT_WAIT:
					use = tutorial == false ? prefab2 : prefab1 ;
					break;
				case BMNet.CrackStatusType.DT_READY:
					use = prefab1;
					break;
				case BMNet.CrackStatusType.DT_PLAY:
					use = tutorial == false ? prefab3 : prefab1 ;
					break;
				}
				
				dfControl item = panel.AddPrefab( use );
				
				item.AllowSignalEvents = false;
				
				for ( int j = 0, m = item.Controls.Count; j < m; ++ j )
				{
					dfControl control = item.Controls[ j ];
					
					switch ( control.name )
					{
					case "Boss":
						{
							control.IsVisible = true;
							
							dfLabel label = control as dfLabel;
							
							label.Text = Util.LocalizedNameString( data.Index.ToString() );
						}
						break;
					case "Profile":
						{
							dfTextureSprite sprite = control as dfTextureSprite;
							
							string path = Util.AppendString( "UI/Crack/", monster.Icon );
							
							Texture2D tex = null;
							if ( profiles.TryGetValue( path, out tex ) == false )
							{
								tex = ResourcesMgr.LoadResource( path ) as Texture2D;
								
								profiles.Add( path, tex );
							}
							
							sprite.Texture = tex;
							
							sprite.Tooltip = Util.LocalizedTooltipString( monster.Localize.ToString() );
						}
						break;
					case "Summoner":
						{
							dfLabel label = control as dfLabel;
							
							label.Text = string.Format( Util.LocalizedNameString( "CRACKOWNER" ), questData.master_character_name );
						}
						break;
					case "OpenTime":
						{
							dfLabel label = control as dfLabel;
							
							label.Text = string.Format( Util.LocalizedContentsString( "CRACKREMAINTIME" ), Util.ConvertDetailTimeString( questData.play_end_sec ) );

							// Only records with time left get a countdown, and so a coroutine.
							if ( questData.play_end_sec > 0 )
								crack_timer.Add( questData, label );
						}
						break;
					case "RemainPosition":
						{
							dfLabel label = control as dfLabel;
							
							label.Text = string.Format( Util.LocalizedContentsString( "CRACKENTRY" ), questData.add_member_count.ToString() );
						}
						break;
					case "JoinButton":
						if ( find == true )
						{
							control.IsVisible = false;
						}
						else
						{
							// Joining is bound only while time remains. Otherwise the button stays
							// visible but disabled. Either way it shows the bone cost.
							if ( questData.play_end_sec > 0 )
							{
								ButtonDataBinding data2 = control.GetComponent<ButtonDataBinding>();
								data2.data = questData;
								data2.click_binding = crackSection.QuickEnter<object>;
							}
							else
							{
								control.IsEnabled = false;
							}

							dfLabel label = control.Controls[ 0 ] as dfLabel;
							label.Text = Util.AppendString( Util.SpriteMarkup( "Icon_Bone" ), data.JoinBone );
						}
						break;
					case "RemoveButton":
						if ( find == true )
						{
							control.IsVisible = false;
						}
						else
						{
							ButtonDataBinding cmd = control.GetComponent<ButtonDataBinding>();
							cmd.data = questData;
							cmd.click_binding = crackSection.RemoveCrack<object>;
						}
						break;
					case "Start":
						if ( find == true )
						{
							control.IsVisible = false;
						}
						else
						{
							ButtonDataBinding data2 = control.GetComponent<ButtonDataBinding>();
							data2.click_binding += crackSection.QuickEnter<object>;
							data2.data = questData;
						}
						break;
					case "Summon":
						if ( find == true )
						{
							control.IsVisible = false;
						}
						else
						{
							ButtonDataBinding data2 = control.GetComponent<ButtonDataBinding>();
							data2.data = data;
							data2.click_binding = crackSection.EnterCrack<object>;
							
							dfLabel label = control.Controls[ 0 ] as dfLabel;

							// The offering item is shown as the cost when the player holds at
							// least OfferingAmount of it. Otherwise the gem price is shown. For
							// example, with 3 needed and 2 owned, the gem price appears.
							if ( data.OfferingAmount <= Player.Instance.InvenMgr.GetOwnItemCount( data.OfferingIndex ) )
							{
								SDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find( data.OfferingIndex );

								label.Text = Util.AppendString( Util.SpriteMarkup( itemData.IconName ), data.OfferingAmount );
							}
							else
							{
								label.Text = Util.AppendString( Util.SpriteMarkup( "Icon_Gem" ), data.SummonGem );
							}
							
							if ( tutorial == true )
							{
								CampMgr.Instance.PlayTutorialOverlay( control );
								tutorial = false;
							}
						}
						break;
					case "Guide":
						{
							ButtonDataBinding data2 = control.GetComponent<ButtonDataBinding>();
							data2.click_binding += crackSection.ViewCrackInfo<object>;
							data2.data = questData;
						}
						break;
					case "Terms":
						control.IsVisible = find;
						
						dfLabel label2 = control as dfLabel;
						
						string format2 = Util.LocalizedContentsString( "QUESTCONDITION" );
						label2.Text = string.Format( format2,
						                            Util.LocalizedNameString( data.QuestIndex.ToString() ),
						                            Util.LocalizedNameString( Util.AppendString( "QUESTLEVEL", data.QuestLevel ) )
						                            );
						break;
					}
				}
				
				prefab1 = null;
				prefab2 = null;
				prefab3 = null;
			}
			else
			{
				// A definition with no live record gets the standby row, bound to the static
				// definition instead of a live record.
				GameObject prefab = ResourcesMgr.LoadResource( "UI/Camp/StandbyCrackList" ) as GameObject;

				dfControl item = panel.AddPrefab( prefab );
				
				item.AllowSignalEvents = false;
				
				for ( int j = 0, m = item.Controls.Count; j < m; ++ j )
				{
					dfControl control = item.Controls[ j ];
					
					switch ( control.name )
					{
					case "Boss":
						{
							control.IsVisible = true;
							
							dfLabel label = control as dfLabel;
							
							label.Text = Util.LocalizedNameString( data.Index.ToString() );
						}
						break;
					case "Profile":
						{
							dfTextureSprite sprite = control as dfTextureSprite;
							
							string path = Util.AppendString( "UI/Crack/", monster.Icon );
							
							Texture2D tex = null;
							if ( profiles.TryGetValue( path, out tex ) == false )
							{
								tex = ResourcesMgr.LoadResource( path ) as Texture2D;
								
								profiles.Add( path, tex );
							}
							
							sprite.Texture = tex;
							sprite.Tooltip = Util.LocalizedTooltipString( monster.Localize.ToString() );
						}
						break;
					case "Summon":
						if ( find == true )
						{
							control.IsVisible = false;
						}
						else
						{
							ButtonDataBinding data2 = control.GetComponent<ButtonDataBinding>();
							data2.data = data;
							data2.click_binding = crackSection.EnterCrack<object>;
	
							dfLabel label = control.Controls[ 0 ] as dfLabel;
							
							if ( data.OfferingAmount <= Player.Instance.InvenMgr.GetOwnItemCount( data.OfferingIndex ) )
							{
								SDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find( data.OfferingIndex );

								label.Text = Util.AppendString( Util.SpriteMarkup( itemData.IconName ), data.OfferingAmount );
							}
							else
							{
								label.Text = Util.AppendString( Util.SpriteMarkup( "Icon_Gem" ), data.SummonGem );
							}
							
							if ( tutorial == true )
							{
								CampMgr.Instance.PlayTutorialOverlay( control );
								tutorial = false;
							}
						}
						break;
					case "Guide":
						{
							ButtonDataBinding data2 = control.GetComponent<ButtonDataBinding>();
							data2.click_binding += crackSection.ViewCrackInfo<object>;
							data2.data = data;
						}
						break;
					case "Terms":
						control.IsVisible = find;
						
						dfLabel label2 = control as dfLabel;
						
						string format2 = Util.LocalizedContentsString( "QUESTCONDITION" );
						label2.Text = string.Format( format2,
						                            Util.LocalizedNameString( data.QuestIndex.ToString() ),
						                            Util.LocalizedNameString( Util.AppendString( "QUESTLEVEL", data.QuestLevel ) )
						                            );
						break;
					}
				}

				prefab = null;
			}
		}

		// Outside the tutorial, a pending initial crack opens its info view. The live record is
		// used if one exists for its index, and the static definition otherwise. The request is
		// cleared only when InitialForCollect is nonzero.
		if ( CampMgr.Instance.IsTutorial == false && crackSection.InitialCrack != null )
		{
			BMNet.CrackData crack = null;
			crack_dict.TryGetValue( crackSection.InitialCrack.Index, out crack );
			if ( crack != null )
			{
				crackSection.ViewCrackInfo<BMNet.CrackData>( crack );
			}
			else
			{
				crackSection.ViewCrackInfo<SDataCrack>( crackSection.InitialCrack );
			}
			if ( crackSection.InitialForCollect != 0 )
				crackSection.InitialCrack = null;
		}
		
		crack_dict.Clear();

		// The countdown starts only if at least one row registered a timer.
		if ( crack_timer.Count > 0 )
			StartCoroutine( UpdateTime() );

	}

	/// <summary>
	/// Ticks once a second. The decrement changes play_end_sec on the same record objects held in
	/// crackSection.Cracks. The pass stops at the first expired crack, and the coroutine then ends
	/// without waiting. Statuses other than waiting and playing are not ticked.
	/// </summary>
	private IEnumerator UpdateTime()
	{
		bool end_time = false;
		while ( end_time == false )
		{
			foreach ( KeyValuePair<BMNet.CrackData, dfLabel> iter in crack_timer )
			{
				switch ( iter.Key.status_type )
				{
				case BMNet.CrackStatusType.DT_WAIT:
					{
						dfLabel label = iter.Value;

						// A waiting crack at 3 seconds counts down to 2, 1, 0 over three passes.
						// The fourth pass finds 0 and rebuilds the list through Reset.
						if ( iter.Key.play_end_sec > 0 )
						{
							--iter.Key.play_end_sec;
							label.Text = string.Format( Util.LocalizedContentsString( "CRACKREMAINTIME" ), Util.ConvertDetailTimeString( iter.Key.play_end_sec ) );
						} else {
							end_time = true;
							Reset();
						}
					}
					break;
				case BMNet.CrackStatusType.DT_PLAY:
					{
						// A playing crack reaching 0 asks the server for the crack list on that
						// same pass. The label still shows the final value.
						iter.Key.play_end_sec--;

						if( iter.Key.play_end_sec <= 0 ) {
							end_time = true;
							WebController.Instance.GetCrack( OnGetCrack );
						}

						dfLabel label = iter.Value;
						
						label.Text = string.Format( Util.LocalizedContentsString( "CRACKREMAINTIME" ), Util.ConvertDetailTimeString( iter.Key.play_end_sec ) );
					}
					break;
				}

				if ( end_time == true )
					break;
			}

			if ( end_time == false )
				yield return new WaitForSeconds( 1f );
		}
	}

	/// <summary>
	/// Replaces the section's crack records with the server response and rebuilds the list.
	/// </summary>
	private void OnGetCrack<T>( T data )
	{
		BMNet.Res_CrackList result = data as BMNet.Res_CrackList;

		crackSection.Cracks = result.cracks_data;

		Reset();
	}

	/// <summary>
	/// Sends a synthetic mouse-up to the panel.
	/// </summary>
	public override void ResetScroll ()
	{
		panel.OnMouseUp( new dfMouseEventArgs( panel ) );
	}

	public override void Clear()
	{
		// Unloads each cached portrait by its path before emptying the cache.
		foreach( string key in profiles.Keys )
			ResourcesMgr.UnLoadResource( key );

		profiles.Clear();
		base.Clear();
	}
	#endregion
}
}
