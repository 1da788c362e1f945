/*
 * Builds a sell-confirmation screen with two lists: an "own" scroll list of the player's unlocked
 * items of one category, and a "target" list of items chosen for sale. It also keeps a running
 * gold total and a count of chosen entries capped at limit. SetSellData must run first: it fixes
 * the category, loads the row prefab, builds the SellInventoryData wrappers (preselecting the item
 * passed in) and fills the recycled own list. Row clicks go through CheckCount, either to the
 * count dialog or to Toggle; both move the item between lists, keep sum under the 9999999 gold
 * ceiling and redraw both panels. SellItem asks for confirmation, OnConfirmSell sends the chosen
 * amounts to the server, and OnSellItem rebuilds the screen from the returned gold.
 */
using System.Collections.Generic;
using BMNet;
using UnityEngine;

namespace Ire
{
	public class SellConfirm : MonoBehaviour
	{
		/// <summary>
		/// Wraps one inventory entry together with how many of its units are chosen for sale;
		/// sell_amount stays between 0 and the entry's item_count.
		/// </summary>
		public class SellInventoryData
		{
			int					sell_amount;
			InventoryData		inven_data;
			SDataItem			item_data;

			public SellInventoryData(InventoryData inven)
			{
				inven_data		= inven;
				// The item definition is looked up once here so SellPrice can use it.
				item_data		= SystemDataMgr.Instance.ItemMgr.Find(inven.item_index, false);
			}

			public int SellAmount
			{
				get { return sell_amount; }
			}

			public InventoryData InvenData
			{
				get { return inven_data; }
			}

			public SDataItem ItemData
			{
				get { return item_data; }
			}

			public void	SellAll()
			{
				Sell(inven_data.item_count);
			}

			public void Sell(int amount)
			{
				// Clamps to the range 0..item_count; e.g. with 5 owned, Sell(8) stores 5 and
				// Sell(-2) stores 0.
				sell_amount		= Mathf.Max(0, Mathf.Min(amount, inven_data.item_count));
			}

			public void	Cancel()
			{
				sell_amount		= 0;
			}

			public int SellPrice()
			{
				// Gold for the chosen amount; e.g. 3 chosen at a price of 120 gives 360.
				return sell_amount * ItemData.SellPrice;
			}
		}

		/// <summary>
		/// Maximum number of distinct entries that can be in the target list at once.
		/// </summary>
		const int						limit					= 10;

		public dfScrollPanel			target;
		public dfScrollPanel			own;
		public dfLabel					price;
		public dfPanel					sellCount_panel;
		public SellItemCountsConfirm	sellCount;
		public dfLabel					maxcount;

		/// <summary>
		/// Every unlocked wrapper of the current category, built by SetInitializeData and reversed
		/// after building; null after Clear and while OnSellItem rebuilds it.
		/// </summary>
		List<SellInventoryData>			invens;
		/// <summary>
		/// The subset of invens that still has unchosen units, shown in the own list.
		/// </summary>
		List<SellInventoryData>			owns					= new List<SellInventoryData>();
		/// <summary>
		/// Maps each entry in the target list to its row control so the row can be refreshed or
		/// destroyed later.
		/// </summary>
		Dictionary<SellInventoryData, dfControl> target_controls		= new Dictionary<SellInventoryData, dfControl>();

		/// <summary>
		/// Gold total of all chosen entries, checked together with the player's gold against the
		/// 9999999 ceiling.
		/// </summary>
		int								sum;
		GameObject						prefab;
		/// <summary>
		/// Pooled row controls of the own list; only up to step*stepline of them are created, and
		/// they are reused as the list scrolls.
		/// </summary>
		List<dfControl>					own_controls			= new List<dfControl>();
		/// <summary>
		/// step is the number of pooled rows and stepline the entries per row; with 5 and 3, up to
		/// 15 controls are created.
		/// </summary>
		int								step					= 5;
		int								stepline				= 3;
		/// <summary>
		/// Number of rows the pool has been shifted down; the first shown owns index is
		/// stepline*cur_step.
		/// </summary>
		int								cur_step;
		/// <summary>
		/// Scroll position at which the own panel counts as scrolled to the bottom, computed in
		/// SetScrollList.
		/// </summary>
		float							scroll_max;
		/// <summary>
		/// Set once paging down runs out of owns entries, so further bottom hits do nothing until
		/// the top is reached again.
		/// </summary>
		bool							end;
		int								y_size;
		/// <summary>
		/// Number of distinct entries in the target list, shown against limit; it counts entries,
		/// not units.
		/// </summary>
		int								sell_amount;
		ItemCategory					category				= ItemCategory.UNKNOWN;

		/// <summary>
		/// Entry point: the category of target decides which inventory items are listed, and target
		/// itself is preselected when it can be sold.
		/// </summary>
		public void SetSellData(InventoryData target)
		{
			//retrieve target item catergory
			SDataItem item_data	= SystemDataMgr.Instance.ItemMgr.Find(target.item_index, false);
			category			= item_data.Category;
			
			prefab				= ResourcesMgr.LoadResource("UI/Camp/SellList") as GameObject;
			
			SetInitializeData(target);
			SetLists();
			// Hooked only after the pool exists, so scroll paging has controls to recycle; Clear
			// removes this handler.
			own.ScrollPositionChanged	+= OnVerticalChanged;
		}
		/// <summary>
		/// Rebuilds owns from invens; e.g. an entry with 4 owned and 4 chosen drops out, while one
		/// with 2 of 4 chosen stays.
		/// </summary>
		void	SelectOwnList()
		{
			owns.Clear();
			
			for(int i = 0, count = invens.Count; i < count; ++i)
			{
				SellInventoryData data	= invens[i];
				if(data.SellAmount < data.InvenData.item_count)
				{
					owns.Add(data);
				}
			}
		}
		void	SetInitializeData(InventoryData target)
		{
			invens							= new List<SellInventoryData>();
			sum								= 0;

			// Uses the category stored by SetSellData; locked entries are skipped and never enter
			// invens.
			List<InventoryData> owned_inventory_list	= Player.Instance.InvenMgr.GetOwnItemsByCategory(category, false);
			for(int ilist = owned_inventory_list.Count, i = 0; i < ilist; ++i) 
			{
				InventoryData 	inven_data		= owned_inventory_list[i];

				// skip if inventory data is locked
				if (inven_data.is_lock)
					continue;

				Ire.SellConfirm.SellInventoryData	sell_inven_data	= new SellInventoryData(inven_data);
				SDataItem							idata			= SystemDataMgr.Instance.ItemMgr.Find(sell_inven_data.InvenData.item_index, false);

				// Preselects the target only when it is in state 0 and its SellType is not -1, the
				// same conditions Toggle and ToggleCount require.
				if(sell_inven_data.InvenData == target && sell_inven_data.InvenData.item_state == 0 && (int)idata.SellType != -1)
				{
					sell_inven_data.SellAll();
					sum								= sell_inven_data.SellPrice();

					// over than 9 999 999 case
					if(Player.Instance.Gold + sum > 9999999)
					{
						// Lowers the amount to what fits under the ceiling; e.g. gold 9999000 and
						// price 300 gives 1000/300 = 3 units, and a result of 0 leaves the entry
						// unselected.
						int sell_amount				= (9999999 - Player.Instance.Gold) / sell_inven_data.ItemData.SellPrice;

						if(sell_amount > 0)
						{
							sell_inven_data.Sell(sell_amount);
							sum							= sell_inven_data.SellPrice();

							dfControl control			= this.target.AddPrefab(prefab);
							target_controls.Add(sell_inven_data, control);
							SetListData(sell_inven_data, control, true);
							++this.sell_amount;
						}
						else
						{
							sell_inven_data.Cancel();
							sum						= 0;
						}
					}
					else
					{
						dfControl control				= this.target.AddPrefab(prefab);
						target_controls.Add(sell_inven_data, control);
						SetListData(sell_inven_data, control, true);
						++this.sell_amount;
					}
				}

				invens.Add(sell_inven_data);
			}

			// Reversed so later inventory entries come first; the own list and AutoSelect both
			// follow this order.
			invens.Reverse();

	        price.Text										= Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(sum));
	        maxcount.Text									= Util.AppendString(this.sell_amount, '/', limit);
		}

		/// <summary>
		/// Row click handler: entries with more than one unit open the count dialog, which calls
		/// ToggleCount back with the chosen count; single units toggle directly.
		/// </summary>
		public void CheckCount<T>(T data)
		{
			SellInventoryData	inven_data					= data as SellInventoryData;

			if(inven_data == null)
				return;

			if(inven_data.InvenData.item_count > 1)
				OpenDialogCounter(data, ToggleCount);
			else 
				Toggle(data);
		}

		/// <summary>
		/// Covers three cases: a first selection with a count, a change to an already selected
		/// count, and a count of 0 that removes the entry. A count of 0 on an unselected entry
		/// changes nothing but still redraws.
		/// </summary>
		public void ToggleCount<T>(T data, int curCount)
		{
			SellInventoryData	inven_data					= data as SellInventoryData;
			SDataItem			item						= SystemDataMgr.Instance.ItemMgr.Find(inven_data.InvenData.item_index, false);

			if(inven_data.SellAmount == 0  && curCount > 0)
			{
                if (inven_data.InvenData.item_state != 0 || (int)item.SellType == -1)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANTSELECT"));
                    return;
				}

				if(sell_amount >= limit)
				{
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("OVERCOUNTSELL"));
					return;
				}

				// sum is raised tentatively and rolled back if the player's gold plus sum would
				// pass 9999999.
				int sale							= item.SellPrice * curCount;

				sum									+= sale;
				if(Player.Instance.Gold + sum > 9999999)
				{
					sum								-= sale;
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCEEDGOLDCANNOTSELL"));
					return;
				}

				inven_data.Sell(curCount);
				++sell_amount;

				dfControl control					= target.AddPrefab(prefab);
				target_controls.Add(inven_data, control);
				SetListData(inven_data, control, true);
			}
			else if(inven_data.SellAmount > 0 && curCount > 0)
			{
				// Only the difference is added; e.g. at price 50, going from 4 to 6 units adds
				// 100, and going from 6 to 2 subtracts 200.
				int sale							= item.SellPrice * (curCount - inven_data.SellAmount);

				sum									+= sale;
				if(Player.Instance.Gold + sum > 9999999)
				{
					sum								-= sale;
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCEEDGOLDCANNOTSELL"));
					return;
				}

				inven_data.Sell(curCount);

				dfControl control					= target_controls[inven_data];
				SetListData(inven_data, control, true);
			}
			else if(inven_data.SellAmount > 0 && curCount == 0)
			{
				dfControl	control					= null;

				if(target_controls.TryGetValue(inven_data, out control) == true)
				{
					target_controls.Remove(inven_data);
					Destroy(control.gameObject);
				}

				// Subtracted before Cancel, because SellPrice reads the amount that Cancel resets
				// to 0.
				sum									-= inven_data.SellPrice();
				inven_data.Cancel();
				--sell_amount;
			}

			SelectOwnList();
			SetOwnList();

	        maxcount.Text								= Util.AppendString(sell_amount, '/', limit);
	        price.Text									= Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(sum));

			target.OnMouseUp(new dfMouseEventArgs(target));
			own.OnMouseUp(new dfMouseEventArgs(own));
		}

		/// <summary>
		/// Whole-entry toggle: the first click sells the entire entry, and a second click removes
		/// it from the target list and subtracts its price.
		/// </summary>
		public void	Toggle<T>(T data)
		{
			SellInventoryData	inven_data					= data as SellInventoryData;
			SDataItem			item						= SystemDataMgr.Instance.ItemMgr.Find(inven_data.InvenData.item_index, false);

			if(inven_data.SellAmount == 0)
			{
                if (inven_data.InvenData.item_state != 0 || (int)item.SellType == -1)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANTSELECT"));
                    return;
				}

				if(sell_amount >= limit)
				{
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("OVERCOUNTSELL"));
					return;
				}

				// CheckCount routes only single-unit entries here, so one unit's price equals what
				// SellAll then chooses.
				int sale							= item.SellPrice;

				sum									+= sale;
				if(Player.Instance.Gold + sum > 9999999)
				{
					sum								-= sale;
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCEEDGOLDCANNOTSELL"));
					return;
				}

				inven_data.SellAll();
				++sell_amount;

				dfControl control					= target.AddPrefab(prefab);
				target_controls.Add(inven_data, control);
				SetListData(inven_data, control, true);
			}
			else
			{
				dfControl control					= target_controls[inven_data];
				target_controls.Remove(inven_data);
				Destroy(control.gameObject);

				sum									-= inven_data.SellPrice();
				inven_data.Cancel();
				--sell_amount;
			}

			SelectOwnList();
			SetOwnList();

	        maxcount.Text								= Util.AppendString(sell_amount, '/', limit);
	        price.Text									= Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(sum));

			target.OnMouseUp(new dfMouseEventArgs(target));
			own.OnMouseUp(new dfMouseEventArgs(own));
		}

		public void ViewInfo<T>(T data)
		{
			SellInventoryData	inven_data					= data as SellInventoryData;
			CampMgr.Instance.ItemInformation(inven_data.InvenData);
		}

		/// <summary>
		/// Must run after SetInitializeData so owns is filled before the pool is built.
		/// </summary>
		void	SetLists()
		{
			SelectOwnList();
			SetScrollList();
		}

		/// <summary>
		/// Refills the pooled controls from owns starting at the current scroll row; controls past
		/// the end of owns are hidden, not destroyed.
		/// </summary>
		void	SetOwnList()
		{
			int count	= own.Controls.Count;
			int start	= stepline * cur_step;
			for(int i = 0; i < count; ++i)
			{
				dfControl	control = own.Controls[i];
				if(SetScrollData(start + i, control))
				{
					control.IsVisible = true;
				}
				else
				{
					control.IsVisible = false;
				}
			}

			own.AutoArrange();
		}

		/// <summary>
		/// Fills one row prefab by its child names and binds click to CheckCount and long press to
		/// ViewInfo, with the wrapper as data. The target flag picks the count shown: chosen units
		/// in the target list, remaining units in the own list.
		/// </summary>
		void SetListData(SellInventoryData inven, dfControl control, bool target)
		{
			SDataItem				idata				= SystemDataMgr.Instance.ItemMgr.Find(inven.InvenData.item_index, false);
			ButtonDataBinding		binding				= control.GetComponent<ButtonDataBinding>();

			binding.click_binding						= CheckCount;
			binding.long_binding						= ViewInfo;
			binding.data								= inven;

			Color32 rcolor 								= Util.GetItemGradeColor(idata.Grade);

			for(int i = 0, count = control.Controls.Count; i < count; ++i)
			{
				dfControl child							= control.Controls[i];

				switch(child.name)
				{
				case "Name":
					dfLabel name						= child as dfLabel;
					name.Text							= Util.LocalizedNameString(idata.Localize);
					name.Color							= rcolor;
					break;

				case "Icon":
					dfSprite icon						= child as dfSprite;
					icon.SpriteName						= idata.IconName;
					break;

				case "Background":
					dfSprite background					= child as dfSprite;
					background.SpriteName				= Util.GetItemRarityFrame(idata.Rarity);
                    break;

				case "Skill":
					// Normal weapons and armor show one icon per skill returned by GetSkillPoint;
					// any of the three slots left over are hidden.
					int j = 0;

                    if (idata.Category == ItemCategory.NORMAL_WEAPON || idata.Category == ItemCategory.NORMAL_ARMOR)
                    {
                        Dictionary<SkillType, int> skills = new Dictionary<SkillType, int>();
                        AbilityCalculator.GetSkillPoint(inven.InvenData, ref skills);

                        foreach (var skill in skills.Keys)
                        {
                            dfSprite skillicon = child.Controls[j] as dfSprite;
                            skillicon.IsVisible = true;

                            SDataSkill skill_data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill);
                            skillicon.SpriteName = skill_data.IconName;

                            ++j;
                        }

                    	for(; j < 3; ++j)
                    		child.Controls[j].IsVisible = false;
                    }
                    else
                    {
                    	for(; j < 3; ++j)
                    		child.Controls[j].IsVisible = false;
                    }

					break;

				case "Count":
					if(idata.MaxCount > 1)
					{
						child.IsVisible					= true;
						dfLabel count_label				= child as dfLabel;
						// e.g. 7 owned with 3 chosen shows x4 in the own list and x3 in the target
						// list.
						count_label.Text				= Util.AppendString('x', target == false ? (inven.InvenData.item_count - inven.SellAmount) : inven.SellAmount);
					}
					else
					{
						child.IsVisible					= false;
					}
					break;

				case "Grade":
					dfLabel grade						= child as dfLabel;
					grade.Text							= Util.GetItemGradeString(idata.Grade, inven.InvenData.transcendence_level);
					grade.Color							= rcolor;
					break;

				case "Step":
					if(idata.Category == ItemCategory.WEAPON || idata.Category == ItemCategory.ARMOR)
					{
						child.IsVisible					= true;
						dfLabel step					= child as dfLabel;
						step.Text						= Util.GetItemGradeStep(idata.Step);
					}
					else
					{
						child.IsVisible					= false;
					}
					break;

				case "Equip":
						// A state other than 0 shows the equip mark; such entries cannot be
						// selected.
						child.IsVisible					= inven.InvenData.item_state == 0 ? false : true;
					break;
				}
			}
		}

		/// <summary>
		/// Does nothing when no entry is chosen. Shows the shard-loss popup if any chosen entry has
		/// a socket with a nonzero index, otherwise the normal confirmation; both lead to
		/// OnConfirmSell.
		/// </summary>
		public void SellItem()
		{
			if(sell_amount == 0)
				return;
			
			for (int ilist = invens.Count, i = 0; i < ilist; ++i)
			{
				SellInventoryData inven			= invens[i];

				if(inven.SellAmount > 0)
				{
	            	for (int j = 0, count = inven.InvenData.items_socket.Count; j < count; ++j)
					{
						if (inven.InvenData.items_socket[j].socket_index != 0)
						{
							Popup	lost_popup	= PopupMgr.AddPopup(PopupType.TWO, OnConfirmSell);
							SDataLocalize loc	= SystemDataMgr.Instance.LocalizeMgr.Find("LOSTSHARD");
							lost_popup.SetData(loc.Name, loc.Contents);
							return;
						}
					}
				}
			}

			SDataLocalize data	= SystemDataMgr.Instance.LocalizeMgr.Find("SELLCONFIRM");
			Popup	popup				= PopupMgr.AddPopup(PopupType.TWO, OnConfirmSell);
			popup.SetData(data.Name, data.Contents, data.Name);
		}

		void OnConfirmSell(bool is_ok)
		{
			if(is_ok)
			{
	            // Each chosen entry is sent with item_count replaced by the chosen amount rather
	            // than the owned amount.
	            List<ItemData> itemlist				= new List<ItemData>();
				for (int ilist = invens.Count, i = 0; i < ilist; ++i)
				{
					SellInventoryData inven			= invens[i];

					if(inven.SellAmount > 0)
					{
			            ItemData data				= Util.ToItemData(inven.InvenData);
						data.item_count				= inven.SellAmount;
			            itemlist.Add(data);
					}
				}

				if(itemlist.Count > 0)
				{
					WebController.Instance.SellItem(itemlist, OnSellItem);
				}
			}
		}

		/// <summary>
		/// Applies the server's remaining gold, then clears the target list and rebuilds invens
		/// from the updated inventory.
		/// </summary>
		void OnSellItem<T>(T data)
		{
	        Res_ItemSell	res_sell			= data as Res_ItemSell;
            CampMgr.Instance.IncreaseGold(Player.Instance.Gold, res_sell.remain_gold);
            Player.Instance.Gold				= res_sell.remain_gold;

			if(invens != null)
			{
	            invens.Clear();
	        }

	        invens								= null;
			target_controls.Clear();
			target.ScrollToTop();
			own.ScrollToTop();
	        
	        Util.AllRemoveChildControl(target);

			cur_step							= 0;
			sell_amount							= 0;

			// Passing null matches no entry, so nothing is preselected; the category from
			// SetSellData is reused, and the existing pool controls are refilled rather than
			// recreated.
			SetInitializeData(null);
			SelectOwnList();
			SetOwnList();

			dfGUIManager.RefreshAll();
		}

		/// <summary>
		/// Chooses every selectable entry of Grade 5 or lower in invens order until limit entries
		/// are chosen, skipping any entry whose remaining units would push gold past the ceiling.
		/// </summary>
		public void AutoSelect()
		{
			for (int ilist = invens.Count, i = 0; i < ilist; ++i)
			{
				if(sell_amount == limit)
					break;

				SellInventoryData	inven_data	= invens[i];
				SDataItem			idata		= SystemDataMgr.Instance.ItemMgr.Find(inven_data.InvenData.item_index, false);

                if(inven_data.InvenData.item_state == 0 && (int)idata.SellType != -1 && idata.Grade <= 5)
				{
					// Prices only the units not yet chosen, so a partly selected entry adds just
					// the rest; its existing row is reused and the entry count is not raised
					// again.
					int sale					= inven_data.ItemData.SellPrice * (inven_data.InvenData.item_count - inven_data.SellAmount);
					if(Player.Instance.Gold + sum + sale > 9999999)
						continue;

					dfControl control			= null;
                    if(!target_controls.TryGetValue(inven_data, out control))
                    {
					control						= target.AddPrefab(prefab);
					target_controls.Add(inven_data, control);
					++sell_amount;
					}

					sum							+= sale;
					inven_data.SellAll();
					SetListData(inven_data, control, true);
				}
			}

	        maxcount.Text						= Util.AppendString(sell_amount, '/', limit);
	        price.Text							= Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(sum));

			SelectOwnList();
			SetOwnList();
		}

        /// <summary>
        /// Resets all state and both panels and unhooks the scroll handler; SetSellData must run
        /// again before the screen is reused.
        /// </summary>
        public void Clear()
        {
            owns.Clear();

			if(invens != null)
	            invens.Clear();

			invens							= null;

            target_controls.Clear();
            own_controls.Clear();

            target.ScrollToTop();
            own.ScrollToTop();

            if (sellCount_panel != null)
                sellCount_panel.IsVisible = false;

            Util.AllRemoveChildControl(target);
            Util.AllRemoveChildControl(own);

            cur_step = 0;
            scroll_max = 0;
            sum = 0;
			sell_amount						= 0;
			own.ScrollPositionChanged		-= OnVerticalChanged;
			prefab							= null;
        }
		/// <summary>
		/// Creates the pool, at most step*stepline controls (15 with the defaults), and derives
		/// scroll_max from their heights.
		/// </summary>
		void	SetScrollList()
		{
			end								= false;
			int min_size					= Mathf.Min((step * stepline), owns.Count);

			for(int i = 0; i < min_size; ++i)
			{
				dfControl clone				= own.AddPrefab(prefab);
				clone.ZOrder				= i;
				clone.AllowSignalEvents		= false;
				own_controls.Add(clone);

				if(SetScrollData(i + cur_step, clone) == false)
                	clone.IsVisible			= false;

				y_size						= (int)(clone.Height) + own.FlowPadding.top + own.FlowPadding.bottom;
				scroll_max					+= y_size;
			}

			// The summed heights divided by stepline give the height of step rows; subtracting the
			// visible area then gives the scroll offset of the bottom.
			scroll_max						/= stepline;
			scroll_max						-= (own.Height - (own.ScrollPadding.top + own.ScrollPadding.bottom)	+ (own.FlowPadding.top + own.FlowPadding.bottom) + 1);
		}

		bool	SetScrollData(int i, dfControl control)
		{
			if(i >= owns.Count)
				return false;
            
			SellInventoryData	data	= owns[i];
			SetListData(data, control, false);

			return true;
		}

		/// <summary>
		/// Recycles the pool as the panel scrolls. At the bottom, the first stepline controls get
		/// the next row and move to the end; at the top, the last ones get the previous row and
		/// move to the front. The scroll position then shifts by one row so the view stays in
		/// place.
		/// </summary>
		void	OnVerticalChanged(dfControl control, Vector2 pos)
        {
			if(Mathf.Abs(scroll_max - pos.y) <= 1)
			{
				if(end == false)
				{
					// Index of the first entry after the pool; e.g. cur_step 0 with step 5 and
					// stepline 3 gives 15.
					int i			= stepline * (cur_step + step);

					for(int k = 0; k < stepline; ++k)
					{
						dfControl clone				= own.Controls[0];

						if(SetScrollData(i + k, clone) == true)
						{
						clone.IsVisible				= true;
						clone.BringToFront();
						}
						else
						{
							end							= true;
							// If even the first slot of the new row has no data, nothing was
							// moved, so cur_step and the scroll position stay as they are.
							if(k == 0)
							{
								return;
							}
							clone.BringToFront();
							clone.IsVisible				= false;
						}
					}

					++cur_step;
					own.ScrollPosition				-= new Vector2(0, y_size);
				}
			}
			else if(pos.y <= 1)
			{
				end						= false;
				
				if(cur_step > 0)
				{
					// Last index of the row just above the pool; e.g. cur_step 2 gives 5, filling
					// indexes 5, 4 and 3.
					int i				= stepline * cur_step - 1;

					for(int k = 0; k < stepline; ++k)
					{
						if(i - k >= 0)
						{
							dfControl clone				= own.Controls[own.Controls.Count - 1];
							clone.IsVisible				= true;
							if(SetScrollData(i - k, clone) == true)
								clone.SendToBack();		
						}
						else
						{
							break;
						}
					}
					--cur_step;
					own.ScrollPosition				+= new Vector2(0, y_size);
				}
			}
			own.AutoArrange();
        }

        /// <summary>
        /// Shows the count panel and hands it the wrapper and the callback; the panel's Complete
        /// calls the callback with the chosen count.
        /// </summary>
        private void OpenDialogCounter(object data, System.Action<object, int> toggle)
        {
            if(sellCount != null)
                sellCount.Init(data, toggle);

            if (sellCount_panel != null)
                sellCount_panel.IsVisible = true;
        }
	}
}
