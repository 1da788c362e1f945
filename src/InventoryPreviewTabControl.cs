/*
 * Shows a spawned character wearing the player's equipped items plus the item currently picked in
 * the Barracks. Selecting the tab respawns the character, and unselecting or clearing the tab
 * despawns it.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 병영의 캐릭터 미리보기 탭: 지금 장비에 고른 아이템을 입혀 본 모습을 보여준다.
	/// </summary>
	public class InventoryPreviewTabControl : TabControl
	{
		public DummySpawner spawner;

		private Barracks barracks;

		public override void Wake()
		{
			base.Wake();
			barracks = FindObjectOfType<Barracks>();
		}

		public override void Select()
		{
			Respawn();
		}

		public override void Unselect()
		{
			Despawn();
		}

		public override void Clear()
		{
			Despawn();
		}

		public void Despawn()
		{
			spawner.Despawn();
		}

		/// <summary>
		/// 지금 장비(와 고른 아이템)로 다시 세운다.
		/// </summary>
		public void Respawn()
		{
			spawner.Despawn();

			List<SDataItem> items = Player.Instance.InvenMgr.GetEquippedItemsData();

			// If there is no Barracks in the scene or nothing is picked, the preview shows only
			// the equipped items.
			InventoryData cur = barracks != null ? barracks.CurItem : null;
			if (cur != null)
			{
				SDataItem preview = SystemDataMgr.Instance.ItemMgr.Find(cur.item_index);
				if (preview.Category == ItemCategory.NORMAL || preview.Category == ItemCategory.CHARACTER)
				{
					// Only NORMAL or CHARACTER picks are previewed. The pick replaces any item of
					// the same Type, and a NORMAL pick also removes every other NORMAL item, so at
					// most one NORMAL item is worn.
					items.RemoveAll(x => x.Type == preview.Type || (x.Category == ItemCategory.NORMAL && preview.Category == ItemCategory.NORMAL));
					items.Add(preview);
				}
			}

			spawner.visible_cape = GameCore.VisibleCape;
			spawner.SetItems(items);

			GameObject character = spawner.Spawn();
			if (character != null)
				CampMgr.Instance.SetPlayerMaterial(character);
		}
	}
}
