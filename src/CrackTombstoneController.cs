/*
 * Reusable breakable tombstone. Reset reactivates the object and its renderer, runs the base
 * reset, then calls Invincible with zero. OnEnd deactivates the spawned newGameObjects and the
 * object itself, and Useable simply calls Reset.
 */
using UnityEngine;

namespace Ire
{
	public class CrackTombstoneController : BreakableController
	{
		#region Interface
		public override void Reset()
		{
			gameObject.SetActive(true);
			GetComponent<Renderer>().enabled = true;
			
			
			base.Reset();
			
			if(null != hp)
			{
				hp.Invincible(0f);
			}
		}
		
		protected override void OnEnd()
		{
			int arrSize = newGameObjects.Length;
			for(int i = 0; i < arrSize; i++)
			{
				newGameObjects[i].SetActive(false);
			}
			
			
			gameObject.SetActive(false);
		}
		
		public void Useable()
		{
			Reset();	
		}
		#endregion
	}
}
