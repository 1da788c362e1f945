/*
 * Lists the player's owned items of one shard type as enchant rows and wires them to the
 * EnchantConfirm panel. Init finds that panel after base initialisation. Select scrolls to the
 * top, registers this tab with the panel, and builds one row per inventory entry. Each row shows
 * the item's name, icon, rarity frame, grade, count and buy price in grade colour. A click on a
 * row adds the shard through AddShard, and a long press opens its info through ViewInfo.
 */
using UnityEngine;

namespace Ire
{
public class EnchantShardTabControl : TabControl
{
	#region Member Variable
	/// <summary>
	/// Owned inventory items of this type are listed. It starts as UNKNOWN, so a usable type has to
	/// be assigned.
	/// </summary>
	public BMNet.ItemType shardType = BMNet.ItemType.UNKNOWN;

	private EnchantConfirm confirm;
	#endregion

	#region Constructor
	#endregion

	#region Delegate
	#endregion

	#region Virtual Method
	#endregion

	#region Method
	#endregion

	#region Event Handler
	public override void Init()
	{
		base.Init();

		// Init must run before Select, which uses this panel.
		confirm = GameObject.FindObjectOfType<EnchantConfirm>();
	}
	public override void Select()
	{
		panel.ScrollPosition = Vector2.zero;

		confirm.SetTabControl( this );

		var list = Player.Instance.InvenMgr.GetOwnItemsByType( shardType );
		
		for ( int i = 0, n = list.Count; i < n; ++i )
		{
			BMNet.InventoryData data = list[ i ];
			
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find( data.item_index );

			// One grade colour is shared by the name, item name and grade labels of the row.
			Color32 color = Util.GetItemGradeColor( item.Grade );
			
			GameObject prefab = ResourcesMgr.LoadResource( "UI/Camp/EnchantItem" ) as GameObject;
			
			dfControl control = panel.AddPrefab( prefab );
			// Signal events are turned off on each new row.
			control.AllowSignalEvents = false;
			
			ButtonDataBinding dataBinding = control.GetComponent<ButtonDataBinding>();
			dataBinding.data = data;
			dataBinding.click_binding = confirm.AddShard<object>;
			dataBinding.long_binding = confirm.ViewInfo<object>;
			for ( int j = 0, m = control.Controls.Count; j < m; ++j )
			{
				dfControl inner = control.Controls[ j ];
				
				switch ( inner.name )
				{
				case "Name" :
					{
						dfLabel label = inner as dfLabel;
						label.Text = Util.LocalizedNameString( item.Localize );
						label.Color = color;
					}
					break;
				case "Icon" :
					{
						dfSprite sprite = inner as dfSprite;
						sprite.SpriteName = item.IconName;
					}
					break;
				case "Background" :
					{
						dfSprite sprite = inner as dfSprite;
						sprite.SpriteName = Util.GetItemRarityFrame( item.Rarity );						
					}
					break;		
				case "ItemName" :	
					{			
						dfLabel label = inner as dfLabel;
						label.Text = Util.LocalizedNameString( data.item_index.ToString() );
						label.Color = color;
					}
					break;	
				case "Grade":
					{
						dfLabel label = inner as dfLabel;
						// The grade text combines the item grade with the entry's transcendence
						// level.
						label.Text = Util.GetItemGradeString( item.Grade, data.transcendence_level );
						label.Color = color;
					}
					break;
				case "SkillPoint":
					{
						dfLabel label = inner as dfLabel;
						label.Text = Util.LocalizedContentsString( data.item_index.ToString() );
					}
					break;

				case "Count":
					{
						dfLabel label = inner as dfLabel;
						// Shown as "x" followed by the stack count, for example 5 becomes x5.
						label.Text = Util.AppendString( 'x', data.item_count );
					}
					break;	
						
				case "Price":
					{
						dfLabel label = inner as dfLabel;
						// Buy price of the item, prefixed with a gold icon.
						label.Text = Util.AppendString( Util.SpriteMarkup( "Icon_Gold" ), Util.ConvertNumberForm( SystemDataMgr.Instance.ItemMgr.Find( data.item_index ).BuyPrice ) );
					}
					break;
				}
			}

			prefab = null;
		}

		// The base selection runs only after every row has been added.
		base.Select();
	}
	#endregion
}
}
