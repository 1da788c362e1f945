/*
 * Holds the equipment indices that a player-style character is assembled from, and a
 * CombineCharacter that owns the combined model. Spawn returns null and Update does nothing at
 * this level, so subclasses do the actual creation. SetItems resets every slot to zero and then
 * fills slots from the list by item type.
 */
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
	public class PlayerBaseSpawner : Spawner
	{
		public int weapon = 30000;
		public int upper = 60000;
		public int lower = 65000;
		public int head = 55000;
		public int gloves = 70000;
		public int boots = 75000;
		public int cape = 25000;

		protected CombineCharacter character = new CombineCharacter();

		public override void Init()
		{
			SetCachedTransform();
		}

		public override GameObject Spawn()
		{
			return null;
		}

		public override void OnSpawnedEnd()
		{
			Despawn();
		}

		protected override void Update()
		{
		}

		public virtual void SetItems(List<SDataItem> items)
		{
			// Slots with no matching item stay zero. When several items share a type, the last one
			// in the list wins.
			weapon = head = upper = lower = gloves = boots = cape = 0;

			int itemCount = items.Count;
			for (int i = 0; i < itemCount; ++i)
			{
				SDataItem item = items[i];

				switch ( item.Type )
				{
				case ItemType.SwordOneHand:
				case ItemType.SwordTwoHand:
				case ItemType.DaggerT1:
				case ItemType.DaggerT2:
				case ItemType.Scyth:
				case ItemType.Hammer:
					weapon = item.Index;
					break;

				case ItemType.Head:
					head = item.Index;
					break;

				case ItemType.Upper:
					upper = item.Index;
					break;

				case ItemType.Lower:
					lower = item.Index;
					break;

				case ItemType.Gloves:
					gloves = item.Index;
					break;

				case ItemType.Boots:
					boots = item.Index;
					break;

				case ItemType.Cape:
					cape = item.Index;
					break;
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// The combined character is released only when something was spawned.
			if(spawned != null)
			{
				spawned = null;
				character.Despawn();
			}
		}
	}
}
