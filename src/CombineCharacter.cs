using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 캐릭터 몸 프리팹에 장비(무기, 방어구) 모델을 입힌다.
	/// 무기는 "Weapon_R" 더미에, 방어구는 같은 이름의 부위 더미(없으면 몸)에 붙인다.
	/// 불러온 리소스는 Despawn 에서 해제한다.
	/// </summary>
	public class CombineCharacter
	{
		List<string> loadedResources = new List<string>();
		List<GameObject> parts = new List<GameObject>();

		/// <summary>
		/// 장비를 입힌 몸을 돌려줍니다.
		/// </summary>
		/// <param name="use_texture">장비의 텍스처를 입힐지</param>
		/// <param name="use_normal">장비의 노멀맵을 입힐지</param>
		/// <param name="body">몸 오브젝트</param>
		/// <param name="weapon">무기 아이템 인덱스</param>
		/// <param name="equips">방어구 아이템 인덱스들 (상의, 하의, 머리, 장갑, 신발, 망토)</param>
		public GameObject Combine(bool use_texture, bool use_normal, GameObject body, int weapon, params int[] equips)
		{
			if (body == null)
				return null;

			Transform body_tr = body.transform;

			Transform weapon_dummy = Util.FindRecursively(body_tr, "Weapon_R");
			AttachItem(weapon, (weapon_dummy != null) ? weapon_dummy : body_tr, use_texture, use_normal);

			for (int i = 0; i < equips.Length; ++i)
			{
				AttachItem(equips[i], body_tr, use_texture, use_normal);
			}

			return body;
		}

		void AttachItem(int item_index, Transform parent, bool use_texture, bool use_normal)
		{
			if (item_index <= 0)
				return;

			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(item_index, false);
			if (item == null || string.IsNullOrEmpty(item.Prefab))
				return;

			string path = Util.AppendString("Item/", item.Type, "/", item.Prefab);
			GameObject prefab = LoadResource(path) as GameObject;
			if (prefab == null)
				return;

			GameObject part = Object.Instantiate(prefab) as GameObject;
			if (part == null)
				return;

			part.name = item.Prefab;

			// 부위 더미가 있으면 거기에, 없으면 parent 에
			Transform dummy = Util.FindRecursively(parent, item.Type.ToString());
			Util.SetParent((dummy != null) ? dummy : parent, part.transform);
			part.SetActive(true);

			if (use_texture && string.IsNullOrEmpty(item.Texture) == false)
			{
				Texture texture = LoadResource(Util.AppendString("Item/Textures/", item.Texture)) as Texture;
				if (texture != null)
				{
					Renderer[] renderers = part.GetComponentsInChildren<Renderer>();
					for (int i = 0; i < renderers.Length; ++i)
					{
						renderers[i].material.mainTexture = texture;
					}
				}
			}

			if (use_normal && string.IsNullOrEmpty(item.Normal) == false)
			{
				Texture normal = LoadResource(Util.AppendString("Item/Textures/", item.Normal)) as Texture;
				if (normal != null)
				{
					Renderer[] renderers = part.GetComponentsInChildren<Renderer>();
					for (int i = 0; i < renderers.Length; ++i)
					{
						renderers[i].material.SetTexture("_BumpMap", normal);
					}
				}
			}

			parts.Add(part);
		}

		Object LoadResource(string path)
		{
			Object resource = ResourcesMgr.LoadResource(path);
			if (resource != null && loadedResources.Contains(path) == false)
			{
				loadedResources.Add(path);
			}

			return resource;
		}

		// 입힌 장비를 지우고 불러온 리소스를 해제합니다.
		public void Despawn()
		{
			for (int i = 0; i < parts.Count; ++i)
			{
				if (parts[i] != null)
				{
					Object.Destroy(parts[i]);
				}
			}
			parts.Clear();

			for (int i = 0; i < loadedResources.Count; ++i)
			{
				ResourcesMgr.UnLoadResource(loadedResources[i]);
			}
			loadedResources.Clear();
		}
	}
}
