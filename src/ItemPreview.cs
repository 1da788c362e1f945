/*
 * Shows a 3D preview of the player wearing given items. View merges preview item ids with the
 * equipped items, spawns the model through the spawner, and turns on the preview camera and panel;
 * UnView reverses this. While the preview is visible, a touch drag that starts on this control
 * spins the model about its vertical axis.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ire
{
	public class ItemPreview : MonoBehaviour
	{
		public dfPanel panel;
		public DummySpawner spawner;
		public Camera previewCamera;
		public MeshRenderer previewBack;

		private bool is_view;
		private Transform character;
		private Vector2 input_pos = Vector2.zero;

		private void Awake ()
		{
			dfControl control = GetComponent<dfControl> ();
			control.MouseDown += OnMouseDown;
			control.MouseUp += OnMouseUp;
		}

		public void View (int[] preview)
		{
			previewBack.material = ResourcesMgr.LoadResource ("UI/Camp/Back 3") as Material;

			List<SDataItem> equips = Player.Instance.InvenMgr.GetEquippedItemsData ();
			List<SDataItem> change_equips = new List<SDataItem> ();
			spawner.visible_cape = GameCore.VisibleCape;

			for (int i = 0; i < preview.Length; i++)
			{
				// Ids that ItemMgr cannot find are skipped. Any preview cape makes the cape
				// visible even when GameCore.VisibleCape is off.
				SDataItem item = SystemDataMgr.Instance.ItemMgr.Find (preview[i]);
				if (item != null)
				{
					change_equips.Add (item);
					if (item.Type == BMNet.ItemType.CAPE)
					{
						spawner.visible_cape = true;
					}
				}
			}

			SDataItem weapon = null;

			// Equipped items fill the slots the preview leaves. A non-weapon is kept unless a
			// preview item has the same Type, and any preview weapon displaces every equipped
			// weapon. For example, an equipped sword and helmet with preview [helmet2] give
			// [helmet2, sword].
			for (int i = 0, imax = equips.Count; i < imax; i++)
			{
				bool added = true;
				SDataItem temp = equips[i];
				for (int j = 0; j < change_equips.Count; j++)
				{
					SDataItem change = change_equips[j];
					if (temp.Category == BMNet.ItemCategory.WEAPON)
					{
						if (change.Category == BMNet.ItemCategory.WEAPON)
						{
							added = false;

							// The first preview weapon is chosen, and a later one replaces it if
							// its Type matches the equipped weapon's.
							if (weapon == null)
							{
								weapon = change;
								continue;
							}
							else if (change.Type == temp.Type)
							{
								weapon = change;
								continue;
							}
						}
					}
					else if (change.Type == temp.Type)
					{
						added = false;
						break;
					}
				}

				if (added)
				{
					change_equips.Add (temp);
				}
			}

			// The chosen weapon is appended after the merged items.
			if (weapon != null)
			{
				change_equips.Add (weapon);
			}

			spawner.SetItems (change_equips);
			GameObject p = spawner.Spawn ();
			CampMgr.Instance.SetPlayerMaterial (p);
			character = p.transform;

			is_view = true;
			previewCamera.enabled = true;
			panel.IsVisible = true;
		}

		public void UnView ()
		{
			spawner.Despawn ();

			is_view = false;
			previewCamera.enabled = false;
			panel.IsVisible = false;

			// backmesh를 메모리에서 없애준다!
			if (previewBack.material != null && previewBack.material.mainTexture != null)
			{
				ResourcesMgr.UnLoadResource ("UI/Camp/Back 3");
			}
		}

		#region player 돌려보기 

		protected void OnMouseDown (dfControl control, dfMouseEventArgs args)
		{
			input_pos = GetInputPosition ();
		}

		protected void OnMouseUp (dfControl control, dfMouseEventArgs args)
		{
			input_pos = Vector2.zero;
		}

		private void Update ()
		{
			if (!is_view)
				return;

			// A zero input_pos means no drag is in progress, so a touch read exactly at the origin
			// also stops rotation.
			if (input_pos != Vector2.zero)
			{
				Vector2 pos = GetInputPosition ();
				RotatePreview (input_pos - pos);
				input_pos = pos;
			}
		}

		private Vector2 GetInputPosition ()
		{
			Vector2 pos = Vector2.zero;

			// Only the first touch is read. With no touches this returns zero, so mouse input
			// alone never rotates the model.
			if (Input.touchCount > 0)
			{
				pos = Input.GetTouch (0).position;
			}

			return pos;
		}

		private void RotatePreview (Vector2 delta_pos)
		{
			// Adds the horizontal drag, in degrees, to the yaw: a finger moving from x 300 to 280
			// gives 300 - 280 = 20 degrees.
			character.localRotation = Quaternion.AngleAxis (character.localRotation.eulerAngles.y + delta_pos.x, Vector3.up);
		}
		#endregion
	}
}
