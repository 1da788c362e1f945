/*
 * Abstract base for character info tabs: subclasses fill the shared label array in SetInformation.
 * Unselect is emptied, so the base Unselect does not run.
 */
using UnityEngine;

namespace Ire
{
public abstract class CharacterInfoTabControl : TabControl
{
	#region Member Variable
	public dfLabel[] values;
	#endregion

	#region Constructor
	#endregion

	#region Delegate
	#endregion

	#region Virtual Method
	public abstract void SetInformation();
	#endregion

	#region Method
	#endregion

	#region Event Handler
	public override void Unselect()
	{
		
	}
	#endregion
}
}
