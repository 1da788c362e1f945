/*
 * Fills the popup from a string array: every child dfLabel named "Name" gets the first string and
 * every one named "Contents" gets the second.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class RemoveShard : Popup
	{
		public override void SetData<T>(T data)
		{
			var info = data as string[];
			var labels = GetComponentsInChildren<dfLabel>();
			var count = labels.Length;
			for(int i=0;i<count;++i)
			{
				var label = labels[i];
				switch(label.name)
				{
				case "Name":
				{
					label.Text = info[0];
				}
				break;

				case "Contents":
				{
					label.Text = info[1];
				}
				break;
				}
			}
		}
	}
}
