/*
 * Offers a paid revive, priced in gem or gold, and lists the items passed to SetData.
 * SetPopupContents computes both prices and their colours, and StartPopup starts a per-second
 * countdown. GemRevive or GoldRevive sends a consumable request, and its callback OnRevive applies
 * recovery and buff, revives the player and closes with OK. trade and buff carry the choice into
 * that callback, and panel.IsInteractive blocks a second request until it returns.
 */
using UnityEngine;
using System.Collections;
using BMNet;
using System.Collections.Generic;

namespace Ire
{
	public class RevivePopup : Popup
	{
		public dfLabel contents;
		public dfLabel gem_price;
		public dfLabel gold_price;
		public dfLabel timer;
		public dfButton gold_button;

		public dfPanel itemList;

		/// <summary>
		/// Set from popupData.duration; CheckTime lowers it once a second and only updates the
		/// label, stopping at zero.
		/// </summary>
		private float remainTime;

		/// <summary>
		/// Set only by GemRevive; OnRevive adds it to the local player when non-null.
		/// </summary>
		private SDataSkill buff;

		/// <summary>
		/// Only GEM makes OnRevive set game.Recovery.
		/// </summary>
		private TradeType trade = TradeType.NONE;

		private int gold_value;
		private int gem_value;

		protected override void FadeIn()
		{
			if( null != PlayerHUD.Instance )
			{
				PlayerHUD.Instance.ClearHUD();
			}
			base.FadeIn();
		}

		/// <summary>
		/// Expects a List of ItemData; each item gets one entry filled by child name like the quest
		/// reward entries, without bonus badges.
		/// </summary>
		public override void SetData<T>( T data )
		{
			GameObject itemPrefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;

			var items = data as List<BMNet.ItemData>;
			var count = items.Count;

			for(int i=0;i<count;++i)
			{
				var item = items[i];
				dfControl itemControl = itemList.AddPrefab(itemPrefab);
				itemControl.AllowSignalEvents = false;

				SDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find(item.item_index,false);
				Color32 color = Util.GetItemGradeColor(itemData.Grade);

				int col = itemControl.Controls.Count;
				for(int j=0;j<col;++j)
				{
					dfControl control = itemControl.Controls[j];
					switch( control.name )
					{
					case "Name":
					{
						dfLabel name = control as dfLabel;
						name.Text = Util.LocalizedNameString(itemData.Localize);
						name.Color = color;
					}
					break;
					case "Count":
					{
						if( itemData.MaxCount > 1 )
						{
							dfLabel item_count = control as dfLabel;
							item_count.Text = Util.AppendString('x',item.item_count);
						}
						else
						{
							control.IsVisible = false;
						}
					}
					break;
					case "Icon":
					{
						dfSprite icon = control as dfSprite;
						icon.SpriteName = itemData.IconName;
					}
					break;
					case "IconBack":
					{
						dfSprite back = control as dfSprite;
						back.SpriteName = Util.GetItemRarityFrame(itemData.Rarity);
					}
					break;
					case "Grade":
					{
						dfLabel grade = control as dfLabel;
						grade.Text = Util.GetItemGradeString(itemData.Grade);
						grade.Color = color;
					}
					break;
					case "Step":
					{
						if( itemData.Category == BMNet.ItemCategory.ARMOR || itemData.Category == BMNet.ItemCategory.WEAPON )
						{
							control.IsVisible = true;
							dfLabel step = control as dfLabel;
							step.Text = Util.GetItemGradeStep(itemData.Step);
						}
						else
						{
							control.IsVisible = false;
						}
					}
					break;
					}
				}
			}

			itemPrefab = null;
		}

		protected override void SetPopupContents()
		{
			GameMgr game = Util.GetGameManager();
			// Without core or quest data the text shows "9999999"; otherwise it shows revives
			// left, e.g. limit 3 after one revive shows 2.
			if( GameCore.IsInitialized && GameMgr.game_data != null )
			{
				contents.Text = string.Format( Util.LocalizedContentsString(popupData.Type.ToString()), GameMgr.game_data.ReviveLimit - game.Recorder.ReviveCount );
			}
			else
			{
				contents.Text = string.Format( Util.LocalizedContentsString(popupData.Type.ToString()), "9999999" );
			}

			remainTime = popupData.duration;

			timer.Text = Mathf.RoundToInt( remainTime ).ToString();

			//	부활 비용은 항상 고정.
			SDataItem gem = SystemDataMgr.Instance.ItemMgr.Find(95001,false);
			SDataItem gold = SystemDataMgr.Instance.ItemMgr.Find(95000,false);

			// The gem price grows with deaths: BuyPrice 10 on the third death costs 30.
			gem_value = gem.BuyPrice * game.Recorder.DeathCount;
			gem_price.Text = Util.AppendString( Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm( gem_value ) );
			if( Player.Instance.Gem < gem_value )
			{
				gem_price.Color = Color.red;
			}
			else
			{
				gem_price.Color = new Color32(255,194,29,255);
			}
			if( 0 == game.Recorder.ReviveCount )
			{
				// Gold is offered only before the first revive. It is free when game.Revive is
				// positive; otherwise it costs the ceiling of level/10 times BuyPrice, so level 25
				// pays 3 × BuyPrice.
				gold_value = ( game.Revive <= 0 ) ? ( Mathf.CeilToInt( (float)Player.Instance.Level / 10f ) * gold.BuyPrice ) :  0;
				if( 0 == gold_value )
				{
					gold_price.Text = Util.AppendString( Util.SpriteMarkup("Icon_Gold"), Util.LocalizedNameString("FREE") );
				}
				else
				{
					gold_price.Text = Util.AppendString( Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm( gold_value ) );
					if( Player.Instance.Gold < gold_value )
					{
						gold_price.Color = Color.red;
					}
					else
					{
						gold_price.Color = new Color32(255,194,29,255);
					}
				}				
			}
			else
			{
				gold_button.IsEnabled = false;
				gold_price.Text = Util.LocalizedContentsString("CANNOTGOLDREVIVE");
				gold_price.IsEnabled = false;
				gold_price.DisabledColor = Color.red;
			}
		}

		/// <summary>
		/// Pressing joystick button 2 tries a gem revive; releasing button 0 tries a gold revive,
		/// otherwise releasing button 1 cancels.
		/// </summary>
		protected override void KeyUpdate()
		{
			if( Input.GetKeyDown( KeyCode.JoystickButton2 ) )
			{
				GemRevive();
			}
			if( Input.GetKeyUp( KeyCode.JoystickButton0 ) )
			{
				GoldRevive();
			}
			else if( Input.GetKeyUp( KeyCode.JoystickButton1 ) )
			{
				OnCancel();
			}
		}

		IEnumerator CheckTime()
		{
			while( true )
			{
				remainTime -= 1f;
				if( remainTime > 0f )
				{
					timer.Text = Mathf.RoundToInt( remainTime ).ToString();
				}
				else
				{
					break;
				}

				yield return new WaitForSeconds( 1f );
			}
		}

		protected override void StartPopup()
		{
			StartCoroutine(CheckTime());
			base.StartPopup();
		}

		/// <summary>
		/// Sends a request only while the panel is interactive and gems cover gem_value, cancels a
		/// pending FadeOut invoke, and keeps the panel locked until OnRevive.
		/// </summary>
		public void GemRevive()
		{
			if( panel.IsInteractive )
			{
				if( Player.Instance.Gem >= gem_value )
				{
					trade = TradeType.GEM;
					WebController.Instance.UseConsumable(ItemType.REVIVAL,trade,OnRevive);
					CancelInvoke("FadeOut");

					buff = SystemDataMgr.Instance.PlayerSkillMgr.FindBuff( SkillType.PLAYER_BUFF_GRIT );
					panel.IsInteractive = false;
				}
				else
				{
					PlayerHUD.Instance.AddToast( Util.LocalizedContentsString("SHORTAGEGEM") );
				}
			}
		}

		/// <summary>
		/// Does nothing after the first revive. A positive game.Revive sends a request with
		/// TradeType.NONE; otherwise gold must cover gold_value.
		/// </summary>
		public void GoldRevive()
		{
			if( panel.IsInteractive )
			{
				GameMgr game = Util.GetGameManager();
				if( 0 == game.Recorder.ReviveCount )
				{
				if( game.Revive > 0 )
				{
					trade = TradeType.NONE;
					WebController.Instance.UseConsumable(ItemType.REVIVAL,trade,OnRevive);
					panel.IsInteractive = false;
				}
				else
				{
					if( Player.Instance.Gold >= gold_value )
					{
						trade = TradeType.GOLD;
						WebController.Instance.UseConsumable(ItemType.REVIVAL,trade,OnRevive);
						panel.IsInteractive = false;
					}
					else
					{
						PlayerHUD.Instance.AddToast( Util.LocalizedContentsString("SHORTAGEGOLD") );
					}
				}
				}
			}
		}

		/// <summary>
		/// The response data is not read; the stored trade and buff decide the effects.
		/// </summary>
		private void OnRevive<T>( T data )
		{
			GameMgr game = Util.GetGameManager();
			//	포션으로 부활하였으면, 회복포션 사용
			if( trade == TradeType.GEM )
			{
				game.Recovery = GameMgr.game_data.RecoveryPotion;
			}

			panel.IsInteractive = true;

			//	물약으로 부활 시 버프 추가
			if( null != buff )
			{
				game.LocalPlayer.AddBuff( buff );
			}

			game.OnRevive();
			PlayerHUD.Instance.VisibleHUD();
			OnOK();
		}

		/// <summary>
		/// Shows the HUD again, which FadeIn cleared, then closes through PopupMgr.
		/// </summary>
		public override void CancelPopup()
		{
			PlayerHUD.Instance.VisibleHUD();
			PopupMgr.ClosePopup(this);
		}
	}
}
