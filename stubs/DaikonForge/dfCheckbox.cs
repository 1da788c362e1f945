// Stand-in for Daikon Forge's dfCheckbox (GUI plug-in): a checked state that a click toggles; a change raises CheckChanged. Nothing is drawn.
using UnityEngine;

public class dfCheckbox : dfControl
{
	[SerializeField] protected bool isChecked;

	// The checkbox's caption.
	public dfLabel Label;

	public event PropertyChangedEventHandler<bool> CheckChanged;

	public bool IsChecked
	{
		get { return isChecked; }
		set
		{
			if (isChecked == value)
				return;
			isChecked = value;
			if (CheckChanged != null)
				CheckChanged(this, value);
		}
	}

	// A click on the checkbox or on any of its parts toggles it.
	public override void OnClick(dfMouseEventArgs args)
	{
		IsChecked = !IsChecked;
		base.OnClick(args);
	}
}
