/*
 * Relays skill preview and reset requests to the PlayerSkillTabControl on the page currently
 * selected in a child tabstrip. The tabstrip is found lazily in Init, so Init has to run before
 * either relay method is called. Unselect and Clear have empty bodies and do not call the base
 * versions.
 */
using UnityEngine;

namespace Ire
{
public class CharacterInfoSkillTabControl : TabControl
{
	#region Member Variable
	dfTabstrip	strip;
	#endregion

	#region Constructor
	#endregion

	#region Delegate
	#endregion

	#region Virtual Method
	#endregion

	#region Method
	#endregion

	#region Event Handler
	public override void Init()
	{
		if ( strip == null )
		{
			strip = GetComponentInChildren<dfTabstrip>();
		}
	}
	public void SetPreviewSkills<T>( T item )
	{
		// The target is looked up again on every call from the tabstrip's current selected index,
		// so it follows tab switches.
		PlayerSkillTabControl skills = strip.TabPages.Controls[ strip.SelectedIndex ].GetComponent<PlayerSkillTabControl>();
		
		skills.SetPreviewSkills<T>( item );
	}
	public void ResetSkills()
	{
		PlayerSkillTabControl skills = strip.TabPages.Controls[ strip.SelectedIndex ].GetComponent<PlayerSkillTabControl>();

		skills.ResetSkills();
	}
	public override void Unselect()
	{
		
	}
	public override void Clear()
	{
		
	}
	#endregion
}
}
