/*
 * Links a dfTabstrip to the TabControl on each of its pages. Awake subscribes to the strip's show
 * and hide events and, when containTabControl is set, fills controls by each page's ZOrder, calls
 * their Wake and then listens for index changes. Showing calls Init on every page and selects
 * start_tab. Changing the index unselects the old page and selects the new one. Hiding unselects
 * the current page, clears all pages and resets index to -1.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class TabController : MonoBehaviour
	{
		public dfTabstrip strip;

		public TabControl CurControl
		{
			get
			{
				// An index of -1 means no page is selected.
				if( index != -1 && controls != null )
					return controls[ index ];
				else
					return null;
			}
		}
		private TabControl[] controls;
		public TabControl[] Controls
		{
			get { return controls; }
		}
		
		public bool containTabControl = true;

		private byte start_tab;
		public byte StartTab
		{
			set { start_tab = value; }
		}
		
		private int index = -1;

		void Awake()
		{
			strip.ControlShown += ControlShown;
			strip.ControlHidden += ControlHidden;
			
			Wake();
		}
		
		private void Wake()
		{
			if( containTabControl ) {
				int size = strip.TabPages.Controls.Count;
				controls = new TabControl[size];

				for( int i = 0; i < size; i++ ) {
					dfControl control = strip.TabPages.Controls[i];
					// Pages are stored by ZOrder rather than by child order. A ZOrder outside
					// 0..size-1 throws here.
					int index = control.ZOrder;

					TabControl tabControl = control.GetComponent<TabControl>();
					controls[index] = tabControl;
					tabControl.Wake();
				}

				strip.SelectedIndexChanged += ChangeIndex;
			}
		}

		private void ChangeIndex( object control, int index )
		{
			// Selecting the page that is already current skips Unselect but still calls Select.
			if( this.index != -1 && this.index != index ) {
				controls[this.index].Unselect();
			}

			this.index = index;
			controls[index].Select();
		}

		/// <summary>
		/// Public entry that runs the same path as the strip's shown event.
		/// </summary>
		public void OnVisible()
		{
			ControlShown( null, true );
		}
		
		private void ControlShown( object control, bool visible )
		{
			if( containTabControl ) {
				int size = controls.Length;
				for( int i = 0; i < size; i++ ) {
					controls[i].Init();
				}
			}
			
			SelectTab();
		}
		
		private void ControlHidden( object control, bool visible )
		{
			if( index != -1 && containTabControl ) {
				controls[index].Unselect();

				int size = controls.Length;
				for( int i = 0; i < size; i++ ) {
					controls[i].Clear();
				}

				index = -1;
			}
		}
		
		private void SelectTab()
		{
			int last_index = index;
			// index is set before the strip changes, so ChangeIndex sees it as start_tab and does
			// not unselect the earlier page.
			index = start_tab;
			
			if( containTabControl ) {
				// A change of the strip index reaches the page through ChangeIndex. When the strip
				// already shows start_tab, Select is called directly, unless start_tab was already
				// the selected index.
				if( strip.SelectedIndex != start_tab ) {
					strip.SelectedIndex = start_tab;
				}
				else if( last_index != start_tab ) {
					controls[start_tab].Select();
				}
			}
			else {
				if( strip.SelectedIndex != start_tab ) {
					strip.SelectedIndex = start_tab;
				}
			}
		}
	}
}
