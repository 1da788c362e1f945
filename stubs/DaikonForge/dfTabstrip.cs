// Stand-in for Daikon Forge's dfTabstrip (GUI plug-in): a row of tabs (its child controls); clicking a tab selects it, shows the tab page of the same index and raises SelectedIndexChanged.
using System.Collections.Generic;
using UnityEngine;

public class dfTabstrip : dfControl
{
	[SerializeField] protected int selectedIndex;

	// The container whose child controls are the tab pages.
	public dfControl TabPages;

	public event PropertyChangedEventHandler<int> SelectedIndexChanged;

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			int count = Tabs().Count;
			if (count > 0)
				value = Mathf.Clamp(value, 0, count - 1);
			if (value == selectedIndex)
				return;
			selectedIndex = value;
			ShowSelectedPage();
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, selectedIndex);
		}
	}

	// The tabs: the child controls other than the tab pages' container.
	List<dfControl> Tabs()
	{
		List<dfControl> tabs = new List<dfControl>(Controls);
		tabs.Remove(TabPages);
		return tabs;
	}

	void ShowSelectedPage()
	{
		if (TabPages == null)
			return;
		var pages = TabPages.Controls;
		for (int i = 0; i < pages.Count; i++)
			pages[i].IsVisible = i == selectedIndex;
	}

	// A click on one of the tabs (or on a part of it) selects that tab.
	public override void OnClick(dfMouseEventArgs args)
	{
		dfControl tab = args.Source;
		while (tab != null && tab.Parent != this)
			tab = tab.Parent;
		int index = Tabs().IndexOf(tab);
		if (index >= 0)
			SelectedIndex = index;
		base.OnClick(args);
	}
}
