/*
 * Plays the named sound through a public, parameterless method that bindings can call.
 */
using UnityEngine;

namespace Ire
{
	public class TriggerSound : MonoBehaviour
	{
		public string sound = string.Empty;

		public TriggerSound ()
		{
		}

		public void OnPlaySound()
		{
			AudioController.Play(this.sound);
		}
	}
}
