/*
 * Hands out its controls one at a time in array order. Init must run first and refills the queue
 * from the array each time it is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
	public class TutorialSet : MonoBehaviour
	{
		public int index;
		public dfControl[] controls;
		private Queue<dfControl> queue;

		public void Init()
		{
			queue = new Queue<dfControl>();
			
			int size = controls.Length;
			for( int i = 0; i < size; i++ ) {
				queue.Enqueue( controls[i] );
			}
		}
		
		public dfControl Next()
		{
			// Returns null once every control has been handed out. Calling this before Init
			// throws.
			if( queue.Count > 0 ) {
				return queue.Dequeue();
			}

			return null;
		}
	}
}
