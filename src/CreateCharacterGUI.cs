using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 캐릭터 생성 화면(Scene_CreateCharacter)
	/// 무기 탭(GenerateTabControl)을 고르면 그 무기를 든 캐릭터를 보여주고, 이름을 넣어 캐릭터를 만든다.
	/// </summary>
	public class CreateCharacterGUI : MonoBehaviour
	{
		// 무기 종류별로 보여줄 무기 아이템
		public int d_weapon;
		public int g_weapon;
		public int s_weapon;
		public int l_weapon;

		// 처음 입는 외형 아이템
		public int head;
		public int upper;
		public int under;
		public int gloves;
		public int boots;

		public dfTextbox nickname;
		public dfTabstrip weapons;

		private ItemType weaponType = ItemType.None;
		private DummyController controller;

		void Start()
		{
			PopupMgr.Reset();
		}

		public ItemType WeaponType
		{
			get { return weaponType; }
			set { weaponType = value; }
		}

		// 미리보기 캐릭터
		public void SetController(DummyController controller)
		{
			this.controller = controller;
		}

		/// <summary>
		/// 무기 종류(ItemType 값)를 고른다. 그 무기의 탭이 있으면 탭을 연다.
		/// </summary>
		public void SelectWeapon(int type)
		{
			weaponType = (ItemType)type;

			if (weapons.TabPages == null)
				return;

			for (int i = 0, count = weapons.TabPages.Controls.Count; i < count; ++i)
			{
				GenerateTabControl tab = weapons.TabPages.Controls[i].GetComponent<GenerateTabControl>();
				if (tab != null && tab.type == weaponType)
				{
					weapons.SelectedIndex = weapons.TabPages.Controls[i].ZOrder;
					break;
				}
			}
		}

		public void SetName(string name)
		{
			nickname.Text = name;
		}

		/// <summary>
		/// 입력한 이름과 고른 무기로 캐릭터를 만든다.
		/// </summary>
		public void Create()
		{
			nickname.Text = nickname.Text.Replace(" ", string.Empty);
			string name = nickname.Text;

			if (string.IsNullOrEmpty(name) || name.Length < 2 || name.Length > 20 || Util.IsBlockText(true, name))
			{
				ShowMessage("CANNOTUSENICKNAME");
				return;
			}

			if (weaponType == ItemType.None)
			{
				ShowMessage("SELECTWEAPON");
				return;
			}

			WebController.Instance.CreateCharacter(name, weaponType, OnCreateCharacter);
		}

		private void OnCreateCharacter<T>(T data)
		{
			// 만든 캐릭터의 인벤토리를 받고 캠프로 간다.
			WebController.Instance.GetInventory(OnGetInventory);
		}

		private void OnGetInventory<T>(T data)
		{
			SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp);
		}

		private void ShowMessage(string key)
		{
			Popup popup = PopupMgr.AddPopup(PopupType.ONE, null);
			if (popup != null)
			{
				popup.SetData(Util.LocalizedNameString(key), Util.LocalizedContentsString(key));
			}
		}
	}
}
