// Stand-in for Daikon Forge's dfCheckbox (GUI plug-in): a checked state that a click toggles (or, in a radio group, sets); a change raises CheckChanged. Nothing is drawn.
using UnityEngine;

public class dfCheckbox : dfControl
{
	[SerializeField] protected bool isChecked;

	// The checkbox's caption.
	public dfLabel Label;

	// The control whose checkboxes form a radio group with this one (null: a plain checkbox).
	public dfControl GroupContainer { get; set; }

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

	// A click on the checkbox or on any of its parts toggles it; in a radio group it checks it and unchecks the others.
	public override void OnClick(dfMouseEventArgs args)
	{
		if (GroupContainer == null)
		{
			IsChecked = !IsChecked;
		}
		else
		{
			foreach (dfCheckbox other in GroupContainer.GetComponentsInChildren<dfCheckbox>())
			{
				if (other != this && other.GroupContainer == GroupContainer)
					other.IsChecked = false;
			}
			IsChecked = true;
		}
		base.OnClick(args);
	}
}
