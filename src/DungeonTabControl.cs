/*
 * Lists the dungeons of one tab, one row per dungeon, binding each dungeon's data to the row and
 * to its Join and Info buttons. Init caches the current camp section when it is a Dungeon. That
 * cached value decides whether price labels show. Select makes the panel visible and builds and
 * arranges the rows. Unselect and Clear remove every row, so each Select starts from an empty
 * panel.
 */
using BMNet;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
public class DungeonTabControl : TabControl
{
	#region Member Variable
	/// <summary>
	/// Passed to the dungeon list lookup to choose which dungeons are shown.
	/// </summary>
	public int		tab;
	private	List<SDataDungeon> all_dungeon;

	private	Dungeon dungeon;
	#endregion

	#region Constructor
	#endregion

	#region Delegate
	#endregion

	#region Virtual Method
	#endregion

	#region Method
	public override void Init()
	{
		// Null whenever the current section is not a Dungeon.
		dungeon = CampMgr.Instance.CurSection as Dungeon;
		
		base.Init();
	}
	private void SetList()
	{
		GameObject prefab = ResourcesMgr.LoadResource( "UI/Camp/Dungeon" ) as GameObject;

		all_dungeon = SystemDataMgr.Instance.DungeonMgr.GetDungeonList( tab );

		for ( int i = 0, n = all_dungeon.Count; i < n; ++i )
		{
			SDataDungeon data = all_dungeon[ i ];

			dfControl item = panel.AddPrefab( prefab );

			// The row itself carries the dungeon data in addition to its Join and Info buttons.
			ButtonDataBinding dataBinding = item.GetComponent<ButtonDataBinding>();
			dataBinding.data = data;

			for ( int j = 0, m = item.Controls.Count; j < m; ++ j )
			{
				dfControl control = item.Controls[ j ];

				switch ( control.name )
				{
				case "Title":
					{
						dfLabel label = control as dfLabel;

						label.Text = Util.LocalizedNameString( data.Index.ToString() );
					}
					break;
				// "Boss" and "Timer" children are matched but left untouched.
				case "Boss":

					break;
				case "Join" :
					{
						ButtonDataBinding cmd = control.GetComponent<ButtonDataBinding>();
						cmd.data = data;
					}
					break;
				case "Price" :
					// Price labels are shown only when the current section is a Dungeon and hidden
					// otherwise. Their text is not set here.
					if ( dungeon != null )
					{
						dfLabel label = control as dfLabel;
						label.IsVisible = true;
					}
					else
						control.IsVisible = false;
					break;
				case "Timer":
					break;
				case "Info":
					{
						ButtonDataBinding cmd = control.GetComponent<ButtonDataBinding>();
						cmd.data = data;
					}
					break;
				}
			}
		}

		prefab = null;
	}

	/// <summary>
	/// Rows are added before AutoArrange so the layout includes them.
	/// </summary>
	public override void Select()
	{
		panel.IsVisible = true;
		SetList();
		panel.AutoArrange();
	}
	#endregion
	#region Event Handler
	/// <summary>
	/// Clears the rows so the next Select does not append duplicates.
	/// </summary>
	public override void Unselect()
	{
		Util.AllRemoveChildControl( panel );
	}
	public override void ResetScroll ()
	{
		panel.OnMouseUp( new dfMouseEventArgs( panel ) );
	}
	public override void Clear()
	{
		Util.AllRemoveChildControl( panel );
	}
	#endregion

	#region Mono Behaviour
	private void OnDestroy()
	{

	}
	#endregion
}
}
