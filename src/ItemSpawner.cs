/*
 * A treasure box spawner. When it has no drop items, Init destroys the parent Trigger's object;
 * otherwise it spawns the box at once. Picking the box ends the spawner, plays the box animation,
 * notifies GameCore, ends the trigger and drops the items. ImportMapInfo must run before Init so
 * that drop_items is filled.
 */
using UnityEngine;
using Ire;
using BMNet;

namespace Ire
{
	public class ItemSpawner : ItemBaseSpawner
	{
		public GameObject box;
		Animation anim;

		public ItemSpawner()
		{
		}

		public override void Init()
		{
			base.Init();

			if ( drop_items == null || drop_items.Length == 0)
			{
				Trigger trigger = GetComponentInParent<Trigger>();
				Destroy(trigger.gameObject);
			}
			else
				Spawn();
		}

		public override GameObject Spawn()
		{
			// Each call creates a new box instance; base.Spawn then grounds and places it.
			spawned = Instantiate(box) as GameObject;
			anim = spawned.GetComponent<Animation>();
			return base.Spawn();
		}

		public void OnPicked()
		{
			// The End check makes a repeated pick do nothing.
			if (spawned != null && curState != State.End)
			{
				SetState(State.End);
				anim.Play();
				GameCore.Send_FindTresure();
				OnDie();
			}
		}

		public override void OnDie()
		{
			Trigger trigger = GetComponentInParent<Trigger>();
			trigger.End();
			ItemDrop();
			
			GM.Recorder.OnOpenTresureBox();
		}

		public override void ItemDrop()
		{
			if (drop_items == null || drop_items.Length == 0)
				return;

			AudioController.Play("Item_Box_Open_01");
			DropItem drop = DropItem.CreateObject(cachedPosition);
			drop.Init(drop_items);
			base.ItemDrop();
		}

		public override void ImportMapInfo<T>(T data)
		{
			SpawnItemBoxData box = data as SpawnItemBoxData;
			// A reference to data of another type fails the cast here and leaves box null.
			drop_items = box.drop_items.ToArray();
		}

		protected override void OnDestroy()
		{
			box = null;
			base.OnDestroy();
		}
	}
}
