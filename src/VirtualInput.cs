/*
 * Base for on-screen pad controls. On Start it takes the dfControl on the same object, registers
 * it with the HUD under the object's name, and routes the control's mouse, touch and click events
 * to virtual hooks that subclasses override. The finger field tracks the pointer that pressed, so
 * touch moves from other fingers are ignored. A multi-touch end releases the press after 0.1 s
 * unless a move from the tracked finger arrives first.
 */
using UnityEngine;
using System.Collections;

namespace Ire
{
	public class VirtualInput : MonoBehaviour
	{
		public VirtualPadBinding	binding;
		protected dfControl			 control;
		/// <summary>
		/// -1 means no active press; a mouse press uses 0.
		/// </summary>
		protected int				 finger = -1;
		/// <summary>
		/// Set by OnMultiEnd and cleared by a move of the tracked finger; WaitForInput releases the
		/// press only if it is still set.
		/// </summary>
		bool						 wait_up;

		protected virtual void Awake()
		{

		}

		protected virtual void Start ()
		{
			control = GetComponent<dfControl>();
			PlayerHUD.Instance.SetVirtualControls(name, control);

			control.MouseMove += MouseMove;
			control.MouseDown += MouseDown;
			control.MouseUp += MouseUp;
			control.Click += Click;
			control.MultiTouch += MultiTouch;
			control.MultiTouchEnd += MultiTouchEnd;
			Init();
		}

		protected virtual void Init()
		{
		}

		void MultiTouch(dfControl button, dfTouchEventArgs args)
		{
			OnMulti( args );
		}

		void MultiTouchEnd(dfControl button)
		{
			OnMultiEnd();
		}

		protected void MouseMove(dfControl button, dfMouseEventArgs args)
		{
			if ( args is dfTouchEventArgs )
			{
				var touches = args as dfTouchEventArgs;
				if ( finger == touches.Touch.fingerId )
				{
					wait_up = false;
					OnMove( args.Position );
				}
			}
			else if ( finger != -1 )
			{
				OnMove( args.Position );
			}
		}

		protected void MouseDown(dfControl button, dfMouseEventArgs args)
		{
			if ( args is dfTouchEventArgs )
			{
				var touches = args as dfTouchEventArgs;
				finger = touches.Touch.fingerId;
				OnDown( touches.Touch.position );
			}
			else
			{
				finger = 0;
                OnDown( args.Position );
			}
		}

		protected void MouseUp(dfControl button, dfMouseEventArgs args)
		{
			finger = -1;
			OnUp( args.Position );
		}

		protected void Click(dfControl button, dfMouseEventArgs args)
		{
			OnClick( args.Position );
		}

		protected virtual void OnDown(Vector2 pos)
		{
		}

		protected virtual void OnMove(Vector2 pos)
		{
		}

		protected virtual void OnUp(Vector2 pos)
		{
		}

		protected virtual void OnClick(Vector2 pos)
		{
		}

		protected virtual void OnMulti(dfTouchEventArgs args)
		{
		}

		/// <summary>
		/// Instead of releasing at once, waits 0.1 s; a move from the tracked finger in that time
		/// cancels the release.
		/// </summary>
		protected virtual void OnMultiEnd()
		{
			// End event가 두번씩 들어와서 처리
			wait_up = true;
			StartCoroutine( WaitForInput() );
		}

		IEnumerator WaitForInput()
		{
			yield return new WaitForSeconds(0.1f);
			if ( wait_up )
			{
				finger = -1;
				OnUp( Vector2.zero );
			}
		}

		/// <summary>
		/// Forces a release with a zero position, as if the pointer had been lifted.
		/// </summary>
		public void Clear()
		{
			finger = -1;
			OnUp( Vector2.zero );
		}
	}
}
