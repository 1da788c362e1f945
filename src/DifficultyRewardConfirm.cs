/*
 * Lists the first-clear rewards of the last altar quest for the current difficulty. Init loads the
 * row prefab, shows the panel and reads the current section as an Altar. It then takes the final
 * quest in that difficulty's quest list and adds one clickable row per package in its first-clear
 * reward. Clicking a row passes the item data through ViewInfo to CampMgr's item information view,
 * and Close clears the escape handler, the rows and the prefab.
 */
using UnityEngine;
using BMNet;
using System.Collections.Generic;

namespace Ire
{
	public class DifficultyRewardConfirm : MonoBehaviour
	{
		public dfPanel panel;
		public dfLabel title;
		public dfScrollPanel list;
		private GameObject prefab;

		public void Init(string title)
		{
			// ESC 오브젝트
			CampMgr.Instance.Escape = Close;

			// 보상 프리팹 세팅
			prefab = ResourcesMgr.LoadResource("UI/Camp/DifficultyItem") as GameObject;

			// 최종 보상 기록
			panel.IsVisible = true;
			this.title.Text = title;

			// 최종 보상으로 보여줘야 할 리스팅 처리
			Altar center = CampMgr.Instance.CurSection as Altar;
			// Quest lists are looked up with the difficulty minus one, and the last quest in the
			// list is used, so the list must not be empty and the current section must be an
			// Altar.
			List<SDataQuest> quest_list = SystemDataMgr.Instance.QuestMgr.GetQuestsList(QuestType.eQuest_Altar, (center.Difficulty - 1));
			SDataQuest quest = quest_list[quest_list.Count - 1];
			List<SDataPackage> package_list = SystemDataMgr.Instance.PackageMgr.Find(quest.FirstClearReward);
			for( int i = 0, size = package_list.Count; i < size; i++ )
			{
				SDataPackage package = package_list[i];
				SetControl(package);
			}
		}
		private void SetControl(SDataPackage package)
		{
			// 보상 정보
			SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(package.ItemIndex);
			dfControl item = list.AddPrefab(prefab);
			item.AllowSignalEvents = false;

			// 보상 데이터 바인딩 수정
			ButtonDataBinding data_binding = item.GetComponent<ButtonDataBinding>();
			data_binding.data = data;
			data_binding.click_binding = ViewInfo;


			Color32 item_color = Util.GetItemGradeColor(data.Grade);
			for( int i = 0, size = item.Controls.Count; i < size; i++ )
			{
				dfControl control = item.Controls[i];
				switch( control.name )
				{
					case "Name":
						dfLabel name = control as dfLabel;
						name.Text  = Util.LocalizedNameString(data.Localize);
						name.Color = item_color;
						break;
					case "Icon":
						dfSprite icon = control as dfSprite;
						icon.SpriteName = data.IconName;
						break;
					case "IconBack":
						dfSprite back = control as dfSprite;
						back.SpriteName = Util.GetItemRarityFrame(data.Rarity);
						break;
					case "Grade":
						dfLabel grade = control as dfLabel;
						grade.Text  = Util.GetItemGradeString(data.Grade, 0);
						grade.Color = item_color;
						break;
					case "Step":
						if( data.Category == ItemCategory.eEquip_Weapon || data.Category == ItemCategory.eEquip_Armor )
						{
							control.IsVisible = true;
							dfLabel step = control as dfLabel;
							step.Text  = Util.GetItemGradeStep(data.Step);
						}
						else
						{
							control.IsVisible = false;
						}
						break;
					case "Count":
						// The count is hidden only when MaxCount is exactly 1. Otherwise it shows
						// "x" plus the package's RewardAmount.
						if( 1 == data.MaxCount )
						{
							control.IsVisible = false;
						}
						else
						{
							control.IsVisible = true;
							dfLabel count = control as dfLabel;
							count.Text = Util.AppendString('x', package.RewardAmount);
						}
						break;
				}
			}
			Util.PlayParticle("Particle/UI/UI_Kerr_Reward_01", item.CachedTransform);
		}
		public void ViewInfo<T>(T data)
		{
			list.OnMouseUp(new dfMouseEventArgs(list));
			CampMgr.Instance.ItemInformation<T>(data);
		}
		public void Close()
		{
			CampMgr.Instance.Escape = null;
			Clear();
			panel.IsVisible = false;
		}
		public void Clear()
		{
			Util.AllRemoveChildControl(list);
			prefab = null;
		}
	}
}
