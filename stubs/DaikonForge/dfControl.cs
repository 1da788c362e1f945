// Stand-in for Daikon Forge's dfControl (GUI plug-in): the base of every control; keeps its state, holds child controls (child GameObjects) and raises its events. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class dfControl : MonoBehaviour
{
	// The control that has the input focus (Focus/Unfocus).
	static dfControl focused;

	// Unset until the control is ordered among its siblings; the order is then kept as 0..n-1.
	[SerializeField] protected int zindex = -1;
	[SerializeField] protected bool isVisible = true;
	[SerializeField] protected bool isEnabled = true;
	[SerializeField] protected bool isInteractive = true;
	[SerializeField] protected bool allowSignalEvents = true;
	[SerializeField] protected Color32 color = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 disabledColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected float opacity = 1f;
	// No scene gives sizes here, so a control starts with a plain non-zero size for the layout code to work with.
	[SerializeField] protected Vector2 size = new Vector2(100f, 100f);
	[SerializeField] protected Vector3 relativePosition = Vector3.zero;
	[SerializeField] protected string tooltip;

	public event MouseEventHandler Click;
	public event MouseEventHandler MouseDown;
	public event MouseEventHandler MouseUp;
	public event MouseEventHandler MouseMove;
	public event MultiTouchEventHandler MultiTouch;
	public event MultiTouchEndEventHandler MultiTouchEnd;
	public event FocusEventHandler EnterFocus;
	public event FocusEventHandler LeaveFocus;
	public event FocusEventHandler LostFocus;
	public event PropertyChangedEventHandler<bool> IsVisibleChanged;
	// Raised with IsVisibleChanged when the control is shown or hidden.
	public event PropertyChangedEventHandler<bool> ControlShown;
	public event PropertyChangedEventHandler<bool> ControlHidden;

	#region State

	// Visible when its own flag is set and its GameObject is active.
	public bool IsVisible
	{
		get { return isVisible && gameObject.activeSelf; }
		set
		{
			if (isVisible == value)
				return;
			isVisible = value;
			OnIsVisibleChanged(value);
		}
	}

	public void Show()
	{
		IsVisible = true;
	}

	public void Hide()
	{
		IsVisible = false;
	}

	public bool IsEnabled
	{
		get { return isEnabled; }
		set { isEnabled = value; }
	}

	public bool IsInteractive
	{
		get { return isInteractive; }
		set { isInteractive = value; }
	}

	public bool AllowSignalEvents
	{
		get { return allowSignalEvents; }
		set { allowSignalEvents = value; }
	}

	public Color32 Color
	{
		get { return color; }
		set { color = value; }
	}

	public Color32 DisabledColor
	{
		get { return disabledColor; }
		set { disabledColor = value; }
	}

	public float Opacity
	{
		get { return opacity; }
		set { opacity = Mathf.Clamp01(value); }
	}

	public string Tooltip
	{
		get { return tooltip; }
		set { tooltip = value; }
	}

	public Transform CachedTransform
	{
		get { return transform; }
	}

	#endregion

	#region Size and position

	public Vector2 Size
	{
		get { return size; }
		set { size = new Vector2(Mathf.Max(0f, value.x), Mathf.Max(0f, value.y)); }
	}

	public float Width
	{
		get { return size.x; }
		set { Size = new Vector2(value, size.y); }
	}

	public float Height
	{
		get { return size.y; }
		set { Size = new Vector2(size.x, value); }
	}

	// Position relative to the parent's top-left corner, y growing downwards.
	public Vector3 RelativePosition
	{
		get { return relativePosition; }
		set { relativePosition = value; }
	}

	// The same position with y growing upwards.
	public Vector3 Position
	{
		get { return new Vector3(relativePosition.x, -relativePosition.y, relativePosition.z); }
		set { relativePosition = new Vector3(value.x, -value.y, value.z); }
	}

	// Top-left corner in screen (GUI) coordinates.
	internal Vector2 GetAbsolutePosition()
	{
		Vector2 position = new Vector2(relativePosition.x, relativePosition.y);
		dfControl parent = Parent;
		return parent == null ? position : parent.GetAbsolutePosition() + position;
	}

	#endregion

	#region Child controls

	public dfControl Parent
	{
		get
		{
			Transform parent = transform.parent;
			return parent == null ? null : parent.GetComponent<dfControl>();
		}
	}

	// The child controls in their z-order (child GameObjects that hold a control).
	public IList<dfControl> Controls
	{
		get
		{
			List<dfControl> controls = new List<dfControl>();
			for (int i = 0; i < transform.childCount; i++)
			{
				dfControl child = transform.GetChild(i).GetComponent<dfControl>();
				if (child != null)
					controls.Add(child);
			}
			// Stable sort: controls not ordered yet go last, in hierarchy order.
			List<dfControl> ordered = new List<dfControl>(controls);
			ordered.Sort((a, b) =>
			{
				int za = a.zindex < 0 ? int.MaxValue : a.zindex;
				int zb = b.zindex < 0 ? int.MaxValue : b.zindex;
				return za != zb ? za.CompareTo(zb) : controls.IndexOf(a).CompareTo(controls.IndexOf(b));
			});
			for (int i = 0; i < ordered.Count; i++)
				ordered[i].zindex = i;
			return ordered;
		}
	}

	// Index among the parent's child controls; setting it moves the control there and shifts the others.
	public int ZOrder
	{
		get
		{
			dfControl parent = Parent;
			return parent == null ? zindex : parent.Controls.IndexOf(this);
		}
		set
		{
			dfControl parent = Parent;
			if (parent == null)
			{
				zindex = value;
				return;
			}
			List<dfControl> siblings = new List<dfControl>(parent.Controls);
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(value, 0, siblings.Count), this);
			for (int i = 0; i < siblings.Count; i++)
				siblings[i].zindex = i;
		}
	}

	public void BringToFront()
	{
		ZOrder = int.MaxValue;
	}

	public void SendToBack()
	{
		ZOrder = 0;
	}

	public void AddControl(dfControl child)
	{
		child.transform.SetParent(transform);
		child.zindex = -1;
		OnControlsChanged();
	}

	public T AddControl<T>() where T : dfControl
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.layer = gameObject.layer;
		go.transform.SetParent(transform);
		T child = go.AddComponent<T>();
		OnControlsChanged();
		return child;
	}

	// Instantiates the prefab as a new child control. A blank prefab (one the project does not ship)
	// gets the plainest control, a panel, as its root.
	public dfControl AddPrefab(GameObject prefab)
	{
		GameObject go = Instantiate(prefab);
		go.layer = gameObject.layer;
		go.transform.SetParent(transform);
		dfControl child = go.GetComponent<dfControl>();
		if (child == null)
			child = go.AddComponent<dfPanel>();
		child.zindex = -1;
		OnControlsChanged();
		return child;
	}

	// Takes the control out of this one; it stays alive as a root object.
	public void RemoveControl(dfControl child)
	{
		if (child.transform.parent != transform)
			return;
		child.transform.SetParent(null);
		child.zindex = -1;
		OnControlsChanged();
	}

	protected virtual void OnControlsChanged()
	{
	}

	#endregion

	#region Focus

	public void Focus()
	{
		if (focused == this)
			return;
		dfControl previous = focused;
		if (previous != null)
			previous.Unfocus();
		focused = this;
		if (EnterFocus != null)
			EnterFocus(this, new dfFocusEventArgs(this, this, previous));
	}

	public void Unfocus()
	{
		if (focused != this)
			return;
		focused = null;
		dfFocusEventArgs args = new dfFocusEventArgs(this, null, this);
		if (LeaveFocus != null)
			LeaveFocus(this, args);
		if (LostFocus != null)
			LostFocus(this, args);
	}

	#endregion

	#region Input

	// Simulates a person's tap on this control: mouse down, mouse up and click, as the input would
	// deliver them. Ignored (returns false) when the control can't take input: it or a parent is
	// hidden, disabled or not interactive (as a popup is while it fades).
	public bool DoClick()
	{
		for (dfControl control = this; control != null; control = control.Parent)
		{
			if (!control.IsVisible || !control.IsEnabled || !control.IsInteractive || !control.gameObject.activeInHierarchy)
				return false;
		}
		OnMouseDown(new dfMouseEventArgs(this));
		OnMouseUp(new dfMouseEventArgs(this));
		OnClick(new dfMouseEventArgs(this));
		return true;
	}

	// Mouse events go to this control's handlers, then bubble up to the parents'.
	public virtual void OnMouseDown(dfMouseEventArgs args)
	{
		if (MouseDown != null)
			MouseDown(this, args);
		dfControl parent = Parent;
		if (parent != null)
			parent.OnMouseDown(args);
	}

	public virtual void OnMouseMove(dfMouseEventArgs args)
	{
		if (MouseMove != null)
			MouseMove(this, args);
		dfControl parent = Parent;
		if (parent != null)
			parent.OnMouseMove(args);
	}

	public virtual void OnMouseUp(dfMouseEventArgs args)
	{
		if (MouseUp != null)
			MouseUp(this, args);
		dfControl parent = Parent;
		if (parent != null)
			parent.OnMouseUp(args);
	}

	public virtual void OnClick(dfMouseEventArgs args)
	{
		if (Click != null)
			Click(this, args);
		dfControl parent = Parent;
		if (parent != null)
			parent.OnClick(args);
	}

	#endregion

	// Raises the visibility events here and on every child control whose own flag is set, since
	// their visibility changes with this one.
	protected virtual void OnIsVisibleChanged(bool visible)
	{
		if (IsVisibleChanged != null)
			IsVisibleChanged(this, visible);
		if (visible && ControlShown != null)
			ControlShown(this, visible);
		if (!visible && ControlHidden != null)
			ControlHidden(this, visible);

		IList<dfControl> children = Controls;
		for (int i = 0; i < children.Count; i++)
		{
			if (children[i].isVisible)
				children[i].OnIsVisibleChanged(visible);
		}
	}
}
