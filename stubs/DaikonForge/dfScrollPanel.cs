// Stand-in for Daikon Forge's dfScrollPanel (GUI plug-in): a container that lays its child controls out in a flow and keeps a scroll position within their extent; a scroll raises ScrollPositionChanged.
using UnityEngine;

public class dfScrollPanel : dfControl
{
	public enum LayoutDirection
	{
		Horizontal,
		Vertical
	}

	[SerializeField] protected bool autoLayout;
	[SerializeField] protected bool wrapLayout;
	[SerializeField] protected LayoutDirection flowDirection = LayoutDirection.Horizontal;
	[SerializeField] protected RectOffset flowPadding = new RectOffset();
	[SerializeField] protected RectOffset scrollPadding = new RectOffset();
	[SerializeField] protected Vector2 scrollPosition = Vector2.zero;

	public event PropertyChangedEventHandler<Vector2> ScrollPositionChanged;

	public bool AutoLayout
	{
		get { return autoLayout; }
		set
		{
			autoLayout = value;
			if (value)
				AutoArrange();
		}
	}

	public bool WrapLayout
	{
		get { return wrapLayout; }
		set { wrapLayout = value; }
	}

	public LayoutDirection FlowDirection
	{
		get { return flowDirection; }
		set { flowDirection = value; }
	}

	// Space around each child control in the flow.
	public RectOffset FlowPadding
	{
		get { return flowPadding; }
		set { flowPadding = value ?? new RectOffset(); }
	}

	// Space between the panel's edges and its content.
	public RectOffset ScrollPadding
	{
		get { return scrollPadding; }
		set { scrollPadding = value ?? new RectOffset(); }
	}

	// How far the content is scrolled, kept between zero and the content's extent beyond the panel.
	public Vector2 ScrollPosition
	{
		get { return scrollPosition; }
		set
		{
			Vector2 max = MaxScrollPosition();
			Vector2 clamped = new Vector2(Mathf.Clamp(value.x, 0f, max.x), Mathf.Clamp(value.y, 0f, max.y));
			if (clamped == scrollPosition)
				return;
			scrollPosition = clamped;
			if (ScrollPositionChanged != null)
				ScrollPositionChanged(this, scrollPosition);
		}
	}

	public void ScrollToTop()
	{
		ScrollPosition = new Vector2(scrollPosition.x, 0f);
	}

	public void ScrollToBottom()
	{
		ScrollPosition = new Vector2(scrollPosition.x, float.MaxValue);
	}

	public void ScrollToLeft()
	{
		ScrollPosition = new Vector2(0f, scrollPosition.y);
	}

	// Places the visible child controls one after another in the flow direction, starting a new
	// row (or column) where the panel's width (or height) runs out if WrapLayout is set.
	public void AutoArrange()
	{
		float startX = scrollPadding.left;
		float startY = scrollPadding.top;
		float endX = size.x - scrollPadding.right;
		float endY = size.y - scrollPadding.bottom;
		float x = startX;
		float y = startY;
		float line = 0f;

		var controls = Controls;
		for (int i = 0; i < controls.Count; i++)
		{
			dfControl child = controls[i];
			if (!child.IsVisible || !child.enabled)
				continue;
			float width = child.Width + flowPadding.left + flowPadding.right;
			float height = child.Height + flowPadding.top + flowPadding.bottom;

			if (flowDirection == LayoutDirection.Horizontal)
			{
				if (wrapLayout && x > startX && x + width > endX)
				{
					x = startX;
					y += line;
					line = 0f;
				}
				child.RelativePosition = new Vector3(x + flowPadding.left, y + flowPadding.top, child.RelativePosition.z);
				x += width;
				line = Mathf.Max(line, height);
			}
			else
			{
				if (wrapLayout && y > startY && y + height > endY)
				{
					y = startY;
					x += line;
					line = 0f;
				}
				child.RelativePosition = new Vector3(x + flowPadding.left, y + flowPadding.top, child.RelativePosition.z);
				y += height;
				line = Mathf.Max(line, width);
			}
		}
		// The content may have shrunk.
		ScrollPosition = scrollPosition;
	}

	protected override void OnControlsChanged()
	{
		if (autoLayout)
			AutoArrange();
	}

	// The content's extent (the visible child controls and the padding around them) beyond the panel's size.
	Vector2 MaxScrollPosition()
	{
		float right = 0f;
		float bottom = 0f;
		var controls = Controls;
		for (int i = 0; i < controls.Count; i++)
		{
			dfControl child = controls[i];
			if (!child.IsVisible)
				continue;
			right = Mathf.Max(right, child.RelativePosition.x + child.Width + flowPadding.right);
			bottom = Mathf.Max(bottom, child.RelativePosition.y + child.Height + flowPadding.bottom);
		}
		right += scrollPadding.right;
		bottom += scrollPadding.bottom;
		return new Vector2(Mathf.Max(0f, right - size.x), Mathf.Max(0f, bottom - size.y));
	}
}
