/*
 * Drives one offering slot with press-and-hold. Pressing starts calling Select every 0.1 s after a
 * 0.5 s delay, and releasing stops that and calls Select once more, so a quick click counts once.
 * Select asks the use or unuse callback given to SetSelect for the new count and shows it against
 * the number owned. SetSelect must run before any press, because Select and SetCount read its item
 * and callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using BMNet;

namespace Ire
{
	public class OfferingSelect : MonoBehaviour
	{
		public dfLabel count;

		public bool use = true;

		private InventoryData offering;

		private Func<InventoryData, int> use_offering;
		private Func<InventoryData, int> unuse_offering;

		private int use_count;

		void Awake(){
			dfControl control = GetComponent<dfControl>();
			control.MouseDown += new MouseEventHandler(OnMouseDown);
			control.MouseUp += new MouseEventHandler(OnMouseUp);
		}

		void OnMouseUp (dfControl sender, dfMouseEventArgs args)
		{
			this.CancelInvoke ();
			Select ();
		}

		void OnMouseDown (dfControl sender, dfMouseEventArgs args)
		{
			this.InvokeRepeating ("Select", 0.5f, 0.1f);
		}

		void Select(){
			// The callback returns the new selected count, which replaces use_count rather than
			// adding to it.
			if(use) use_count = use_offering(offering);
			else use_count = unuse_offering(offering);
			
			SetCount();
		}

		public void SetSelect(InventoryData item, Func<InventoryData, int> use, Func<InventoryData, int> unuse){
			offering = item;

			use_offering = use;
			unuse_offering = unuse;
			use_count = 0;
			
			SetCount();
		}

		private void SetCount(){
			int owns = Player.Instance.InvenMgr.GetOwnItemCount(offering.item_index);
			count.Text = Util.AppendString(use_count, " / ", owns);
		}

		public void AutoSelect(Dictionary<InventoryData, int> stones){
			// An offering missing from the dictionary sets use_count to 0.
			stones.TryGetValue (offering, out use_count);

			SetCount ();
		}
	}

}
