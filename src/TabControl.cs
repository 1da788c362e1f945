/*
 * Base for a tab page built on a dfScrollPanel that makes its list rows from a prefab and fills
 * each row through SetScrollData. SetScrollList measures the panel, then creates or reuses enough
 * rows to cover the visible area plus a margin. When use_step is set it also hooks the scroll
 * events, whose handlers turn the row at one end into the next or previous data index and move the
 * scroll back, so only a fixed window of rows exists. cur_step is the data offset of the first row
 * line. Wake must run before anything that reads panel, and subclasses supply GetControls,
 * GetListPrefab and SetScrollData.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	public class TabControl : MonoBehaviour
	{
		public bool use_step;
		/// <summary>
		/// Counted during SetScrollList as the row lines that fit in the visible size plus two row
		/// sizes.
		/// </summary>
		private int step;			// 이 스텝크기 만큼 로드된 상태를 유지합니다.
		private int stepline;		// use_perstep 옵션이 걸렸고 Vertical 타입일 때 0번 스텝의 리스트 개수를 뜻합니다. 이 숫자 만큼이 반복되면 스텝이 증가합니다.

		private bool use_perstep;

		private int cur_step;		// 리스트의 갯수가 많아지면 한 화면에 담지 못하는 리스트는 아예 생성이 되지 않도록 하고
		protected int CurStep
		{
			get { return cur_step; }
			set { cur_step = value; }
		}

		/// <summary>
		/// Set in Wake from the same GameObject.
		/// </summary>
		protected dfScrollPanel panel;
		/// <summary>
		/// Holds the laid-out extent minus the visible size plus 1. The handlers treat a scroll
		/// position within 10 of this value as reaching the end.
		/// </summary>
		private float scroll_max;	// 이 max 값이 스크롤 높이보다 낮아질 때 다음 리스트를 생성합니다.
		/// <summary>
		/// Set once SetScrollData has no further data at the far end. It blocks forward recycling
		/// until the scroll comes back near the start.
		/// </summary>
		private bool end;

		/// <summary>
		/// Size of the last measured row including flow padding. The handlers move the scroll by
		/// this much for each recycled line.
		/// </summary>
		private int x_size, y_size;
		/// <summary>
		/// Axis along which row lines advance. It differs from FlowDirection when the panel wraps.
		/// </summary>
		private dfScrollPanel.LayoutDirection direction = dfScrollPanel.LayoutDirection.Vertical;

		/// <summary>
		/// Must return a non-null list for SetScrollList and Clear.
		/// </summary>
		protected virtual List<dfControl> GetControls()
		{
			return null;
		}

		public int ZOrder
		{
			get { return panel.ZOrder; }
		}

		public virtual void Wake()
		{
			panel = GetComponent<dfScrollPanel>();
		}

		public virtual void Init()
		{
		}

		public virtual void Select()
		{
		}

		public virtual void Unselect()
		{
			// In step mode the rows are kept and only the offset returns to 0. Otherwise every
			// child row is removed.
			if( use_step ) {
				cur_step = 0;
			}
			else {
				Util.AllRemoveChildControl( panel );
			}
		}

		public virtual void Clear()
		{
			if( use_step ) {
				// AutoLayout is turned off while all rows are removed, and its earlier value is
				// put back afterwards.
				bool autolayout = panel.AutoLayout;
				panel.AutoLayout = false;
				Util.AllRemoveChildControl( panel );
				GetControls().Clear();
				panel.AutoLayout = autolayout;
			}
		}

		public virtual void Reset()
		{
			Unselect();
			Select();
		}

		public virtual void ResetScroll()
		{
			// Only the offset and the scroll position are reset here; the rows keep the data they
			// hold until SetScrollList runs again.
			cur_step = 0;
			panel.ScrollToLeft();
			panel.ScrollToTop();
		}

		protected virtual GameObject GetListPrefab()
		{
			return null;
		}

		protected virtual bool SetScrollData( int i, dfControl list )
		{
			return true;
		}

		protected virtual void SetScrollList()
		{
			// Both handlers are removed first, so repeated calls never subscribe twice.
			if( use_step ) {
				panel.ScrollPositionChanged -= OnVerticalChanged;
				panel.ScrollPositionChanged -= OnHorizontalChanged;
			}
			
			// With wrapping, items fill a line along FlowDirection and lines advance along the
			// other axis, so direction takes the other axis and use_perstep counts the items per
			// line.
			if( panel.FlowDirection == dfScrollPanel.LayoutDirection.Vertical ) {
				if( panel.WrapLayout ) {
					use_perstep = true;
					direction = dfScrollPanel.LayoutDirection.Horizontal;
				}
				else {
					direction = dfScrollPanel.LayoutDirection.Vertical;
				}
			}
			else {
				if( panel.WrapLayout ) {
					direction = dfScrollPanel.LayoutDirection.Vertical;
					use_perstep = true;
				}
				else {
					direction = dfScrollPanel.LayoutDirection.Horizontal;
				}
			}
			int x_add = 0, y_add = 0;
			
			end = false;
			int i = 0;
			step = 0;
			stepline = 1;				// perstep일 때 0번 스텝의 리스트 개수
			int in_perstep = 1;			// 라인 한 줄 마다 리스트 개수
			
			// Visible extent inside the scroll padding, with the flow padding added back.
			float max_height = panel.Height - (panel.ScrollPadding.top + panel.ScrollPadding.bottom) + (panel.FlowPadding.top + panel.FlowPadding.bottom);
			float max_width = panel.Width - (panel.ScrollPadding.left + panel.ScrollPadding.right) + (panel.FlowPadding.left + panel.FlowPadding.right);

			List<dfControl> controls = GetControls();
			
			// The bound grows while the loop runs, because step and in_perstep rise as rows are
			// measured. Example without wrapping, zero padding, height 300 and rows of 100: step
			// rises for y_add 100 to 500, so six rows are made and scroll_max ends at 600 - 301 =
			// 299.
			while( i < (stepline * step ) + in_perstep ) {
				dfControl list = null;
				// An existing slot is reused, a null slot gets a new prefab row, and an index past
				// the list appends a new row.
				if( controls.Count > i ) {
					list = controls[i];
					if( list != null ) {
						list.gameObject.SetActive( true );
						list.IsVisible = true;
					}
					else {
						GameObject prefab = GetListPrefab();
						list = panel.AddPrefab( prefab );	// 리스트 컨트롤 추가
						list.AllowSignalEvents = false;
						controls[i] = list;
						prefab = null;
					}
					
					panel.AddControl( list );
					// ZOrder follows the data order, so the reused rows are laid out in sequence.
					list.ZOrder = i;
				}
				else {
					GameObject prefab = GetListPrefab();
					list = panel.AddPrefab( prefab );	// 리스트 컨트롤 추가
					list.AllowSignalEvents = false;
					controls.Add( list );
					prefab = null;
				}

				x_size = (int)list.Width + panel.FlowPadding.left + panel.FlowPadding.right;
				y_size = (int)list.Height + panel.FlowPadding.top + panel.FlowPadding.bottom;
				
				if( direction == dfScrollPanel.LayoutDirection.Vertical ) {
					if( use_perstep ) {
						x_add += x_size;
						// Items add to the current line until the remaining width no longer
						// exceeds x_add. The first closed line's item count then becomes stepline.
						if( max_width - x_size > x_add ) {
							in_perstep++;
						}
						else {
							if( stepline == 1 )
								stepline = in_perstep;
							in_perstep = 1;
							x_add = 0;
							y_add += y_size;
							if( max_height + (y_size*2) >= y_add ) {
								step++;
							}
						}
					}
					else {
						y_add += y_size;				// item 사이즈 만큼 y 값 증가
						if( max_height + (y_size*2) >= y_add ) {
							step++;
						}
					}
					scroll_max = y_add;					// smax 는 scroll max
				}
				else {
					if( use_perstep ) {
						y_add += y_size;
						if( max_height - y_size > y_add ) {
							in_perstep++;
						}
						else {
							if( stepline == 1 )
								stepline = in_perstep;
							in_perstep = 1;
							y_add = 0;
							x_add += x_size;
							if( max_width + (x_size*2) >= x_add ) {
								step++;
							}
						}
					}
					else {
						x_add += x_size;
						if( max_width + (x_size*2) >= x_add ) {
							step++;
						}
					}
					scroll_max = x_add;					// smax 는 scroll max
				}
				
				// The data index is offset by cur_step. Rows past the data are hidden but still
				// count toward the loop.
				if( SetScrollData( i + cur_step, list ) ) {
					i++;
				}
				else {
					list.IsVisible = false;
					i++;
				}
			}

			if( direction == dfScrollPanel.LayoutDirection.Vertical ) {
				scroll_max -= (max_height + 1);
			}
			else {
				scroll_max -= (max_width + 1);
			}

			// Surplus rows from an earlier, longer build are taken off the panel and deactivated,
			// but stay in the list so later builds can reuse them.
			for( ; controls.Count > i; i++ ) {
				dfControl control = controls[i];
				panel.RemoveControl( control );
				control.gameObject.SetActive( false );
			}
			
			if( use_step ) {
				if( direction == dfScrollPanel.LayoutDirection.Vertical ) {
					panel.ScrollPositionChanged += OnVerticalChanged;
				}
				else {
					panel.ScrollPositionChanged += OnHorizontalChanged;
				}
			}
		}

		/// <summary>
		/// Near the end, the first child row is refilled with the next data index and brought to
		/// the front, and the scroll moves back one row. With the six-row example, at cur_step 0
		/// and step 5 that index is 0+5+1 = 6. Near the start, the last row is refilled with index
		/// cur_step-1 and sent to the back.
		/// </summary>
		void OnVerticalChanged( dfControl control, Vector2 pos )
		{
			if( panel.Controls.Count <= 0 )
				return;

			if( Mathf.Abs(scroll_max - pos.y) <= 10.0f ) {
				if( !end ) {
					if( use_perstep ) {
						// First data index of the next line. For example, with stepline 3,
						// cur_step 0 and step 4 it is 3*5 = 15.
						int row = ( stepline* (cur_step + step + 1));
						for( int i = 0; i < stepline; i++ ) {
							dfControl control2 = panel.Controls[0];
							if( SetScrollData( row + i, control2 ) ) {
								control2.IsVisible = true;
								control2.BringToFront();
							}
							else {
								end = true;
								// If even the first item of the line has no data, nothing moves.
								// Otherwise the leftover rows of the line are hidden at the end.
								if( i == 0 )
									return;
								
								control2.BringToFront();
								control2.IsVisible = false;
							}
						}
					}
					else {
						int index = cur_step + step + 1;
						dfControl control2 = panel.Controls[0];
						if( SetScrollData( index, control2 ) ) {
							control2.BringToFront();
						}
						else {
							end = true;
							panel.AutoArrange();
							return;
						}
					}
					
					cur_step++;
					// Moving back by one row height keeps the same content in view after the top
					// row has moved to the bottom.
					panel.ScrollPosition -= new Vector2( 0.0f, y_size );
				}
			}
			else if( pos.y <= 10.0f ) {
				end = false;
				
				if( cur_step > 0 ) {
					if( use_perstep ) {
						// Last data index of the line before the current one. The line is then
						// filled backwards, each row sent to the back.
						int row = ( stepline* cur_step) - 1;
						for( int i = 0; i < stepline; i++ ) {
							if( row - i >= 0 ) {
								dfControl control2 = panel.Controls[panel.Controls.Count - 1];
								if( SetScrollData( row - i, control2 ) ) {
									control2.IsVisible = true;
									control2.SendToBack();
								}
							}
							else {
								break;
							}
						}
					}
					else {
						int index = cur_step - 1;
						if( index >= 0 ) {
							dfControl control2 = panel.Controls[panel.Controls.Count - 1];
							if( SetScrollData( index, control2 ) ) {
								control2.SendToBack();
							}
						}
					}
					
					cur_step--;
					panel.ScrollPosition += new Vector2( 0.0f, y_size );
				}
			}
			
			// Lays the rows out again after the reordering above.
			panel.AutoArrange();
		}

		/// <summary>
		/// Same windowing along the X axis, moving by x_size. AutoArrange runs only after the
		/// window has moved.
		/// </summary>
		void OnHorizontalChanged( dfControl control, Vector2 pos )
		{
			if( panel.Controls.Count <= 0 )
				return;

			if( Mathf.Abs(scroll_max - pos.x) <= 10.0f ) {
				if( !end ) {
					if( use_perstep ) {
						int row = ( stepline* (cur_step + step + 1));
						for( int i = 0; i < stepline; i++ ) {
							dfControl control2 = panel.Controls[0];	// 가장 먼저 생성한 컨트롤로
							if( SetScrollData( row + i, control2 ) ) {
								control2.IsVisible = true;
								control2.BringToFront();
							}
							else {
								end = true;
								if( i == 0 )
									return;
								
								control2.BringToFront();
								control2.IsVisible = false;
							}
						}
					}
					else {
						int index = cur_step + step + 1;
						dfControl control2 = panel.Controls[0];	// 가장 먼저 생성한 컨트롤로
						if( SetScrollData( index, control2 ) ) {
							control2.BringToFront();
						}
						else {
							end = true;
							panel.AutoArrange();
							return;
						}
					}

					cur_step++;
					panel.ScrollPosition -= new Vector2( (float)x_size, 0.0f );
					panel.AutoArrange();
				}
			}
			else if( pos.x <= 10.0f ) {
				
				end = false;
				if( cur_step > 0 ) {
					if( use_perstep ) {
						// 앞의 컨트롤이 몇 개인지 알아낸 다음.
						int row = ( stepline* cur_step) - 1;
						for( int i = 0; i < stepline; i++ ) {
							if( row - i >= 0 ) {
								dfControl control2 = panel.Controls[panel.Controls.Count - 1];	// 뒤에 있는 컨트롤을 앞으로
								// The result is not checked here, and the row is shown whatever it
								// returns.
								SetScrollData( row - i, control2);
								control2.IsVisible = true;
								control2.SendToBack();
							}
							else {
								break;
							}
						}
					}
					else {
						int index = cur_step - 1;
						if( index >= 0 ) {
							dfControl control2 = panel.Controls[panel.Controls.Count - 1];	// 뒤에 있는 컨트롤을 앞으로
							if( SetScrollData( index, control2 ) ) {
								control2.SendToBack();
							}
						}
					}
					
					cur_step--;
					panel.ScrollPosition += new Vector2( (float)x_size, 0.0f );
					panel.AutoArrange();
				}
			}
		}
	} // end class TabControl
} // end namespace Ire
