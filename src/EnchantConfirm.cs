/*
 * Builds and runs a panel for fitting shards into the sockets of one equipment item.
 * SetEnchantData rebuilds the whole panel: the target item header, one row per socket plus locked
 * placeholder rows, and a skill point summary across equipped items. Row buttons lead to
 * PreserveShard, UnlockSlot and ViewInfo. AddShard is the public entry for fitting. These open
 * two-button popups whose confirm callbacks call WebController, and each server response calls
 * SetEnchantData again and plays a particle on the changed row. Fields such as target_item,
 * add_shard, target_slot and target_shard carry state from a popup to its confirm callback. Init
 * must run before the panel is built, because Clear drops the prefabs it loads.
 */
namespace Ire
{
	using BMNet;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// @file(EnchantConfirm.cs)
	/// 
	/// @brief 빙핵 장착 확인창 스크립트
	/// </summary>

	public class EnchantConfirm : MonoBehaviour
	{
		// 장비 아이콘
		public dfSprite target_back;
		// 장비 이미지
		public dfSprite target_icon;
		// 장비 이름
		public dfLabel target_name;
		// 장비 등급
		public dfLabel target_grade;
		// 장비 단계
		public dfLabel target_step;
		// 장비 정보
		public ButtonDataBinding target_binding;
		// 스킬 포인트 목록
		public dfScrollPanel skill_list;
		// 대상 빙핵 목록
		public dfScrollPanel shard_list;
		// 현재 장비 정보
		private InventoryData target_item;
		// 현재 조작 중인 장비 인덱스
		private int target_slot;
		// 현재 조작 중인 빙핵
		private int target_shard;
		// 장착할 빙핵 정보
		private InventoryData add_shard;
		// 현재 장비 정보2
		private SDataItem target_data;
		// 현재 선택한 탭 정보
		private EnchantShardTabControl curtab;
		// 빙핵 슬롯 프리팹
		private GameObject shard_prefab;
		// 스킬 포인트 프리팹
		private GameObject skill_prefab;
		// 파티클
		private GameObject particle;
		// 이전 소켓들
		private List<SocketData> prev_socket;
		// 잠금슬롯을 제외한 소켓 수
		private int unlock_count;

		/// <summary>
		/// Loads the two row prefabs that SetSlotData and SetEnchantData instantiate; Clear nulls
		/// them, so Init has to run again before the panel is rebuilt after a Clear.
		/// </summary>
		public void Init()
		{
			shard_prefab = ResourcesMgr.LoadResource("UI/Camp/EnchantSlot") as GameObject;
			skill_prefab = ResourcesMgr.LoadResource("UI/Camp/EnchantSkillPoint") as GameObject;
		}

		/// <summary>
		/// The stored tab is only reset at the start of each SetEnchantData and is dropped by
		/// Clear.
		/// </summary>
		public void SetTabControl(EnchantShardTabControl tab)
		{
			curtab = tab;
		}

		/// <summary>
		/// 빙핵 슬롯 정보 초기화
		/// @param SocketData shard 빙핵 슬롯 정보
		/// @param bool is_lock 잠금 여부
		/// </summary>
		private void SetSlotData(SocketData shard, bool is_lock)
		{
			// Each call appends one row to shard_list, so rows sit in call order; the unlock
			// callbacks later find rows by position in shard_list.Controls.
			dfControl control = shard_list.AddPrefab(shard_prefab);
			control.AllowSignalEvents = false;

			Color32 grade_color;
			SDataItem target_shard_data = null;
			if (shard != null)
			{
				// 빙핵 슬롯 설정
				control.ZOrder = (shard.socket_arr - 1);

				// A socket_index of 0 marks an empty socket, so only a nonzero index is looked up;
				// empty sockets and locked placeholders (shard null) fall back to white.
				if (shard.socket_index != 0)
				{
					target_shard_data = SystemDataMgr.Instance.ItemMgr.Find(shard.socket_index);
					grade_color = Util.GetItemGradeColor(target_shard_data.Grade);
				}
				else
					grade_color = Color.white;
			}
			else
				grade_color = Color.white;

			// 데이터 설정
			int childs_count = control.Controls.Count;
			// Children are matched by name, and any unnamed child falls to the default case, where
			// it is shown only when a shard is fitted.
			for (int i = 0; i < childs_count; i++)
			{
				dfControl child_control = control.Controls[i];

				switch (child_control.name)
				{
					// 빙핵 보존
					case "Preserve":
						// The preserve button appears only on filled sockets, and its binding
						// carries the SocketData so PreserveShard can read both slot number and
						// shard index.
						if (target_shard_data == null)
						{
							child_control.IsVisible = false;
						}
						else
						{
							child_control.IsVisible = true;

							ButtonDataBinding preserve_binding = child_control.GetComponent<ButtonDataBinding>();
							preserve_binding.click_binding = PreserveShard;
							preserve_binding.data = shard;
						}

						break;

					// 이름 설정
					case "SlotName":
						{
							dfLabel name_label = child_control as dfLabel;
							if (target_shard_data == null)
							{
								name_label.Text = string.Empty;
							}
							else
							{
								name_label.Text = Util.LocalizedNameString(target_shard_data.Localize);
								name_label.Color = grade_color;
							}
						}

						break;

				// 단계 설정
				case "Step":
					// The step label shows only for shard items in the EQUIP or SUBORDINATE
					// category, and is hidden otherwise.
					if (target_shard_data == null)
					{
						child_control.IsVisible = false;
					}
					else if (target_shard_data.Category == ItemCategory.EQUIP || target_shard_data.Category == ItemCategory.SUBORDINATE)
					{
						child_control.IsVisible = true;

						dfLabel step_label = child_control as dfLabel;
						step_label.Text = Util.GetItemGradeStep(target_shard_data.Step);
						step_label.Color = grade_color;
					}
					else
						child_control.IsVisible = false;

					break;

				// 배경 설정
				case "SlotBack":
					// The background is left as the prefab provides it.
					break;

				// 아이콘 설정
				case "SlotIcon":
					if (target_shard_data == null)
					{
						child_control.IsVisible = false;
					}
					else
					{
						child_control.IsVisible = true;

						dfSprite icon_sprite = child_control as dfSprite;
						icon_sprite.SpriteName = target_shard_data.IconName;

						// Clicking the icon passes the shard's SDataItem to ViewInfo.
						ButtonDataBinding shard_info = icon_sprite.GetComponent<ButtonDataBinding>();
						shard_info.data = target_shard_data;
						shard_info.click_binding = ViewInfo;
					}

					break;

				// 잠금아이콘 설정
				case "Lock":
					// The lock icon shows only on placeholder rows, and clicking it starts
					// UnlockSlot.
					child_control.IsVisible = is_lock;

					if (is_lock == true)
					{
						ButtonDataBinding lock_binding = child_control.GetComponent<ButtonDataBinding>();
						lock_binding.click_binding = UnlockSlot;
					}

					break;

				// 그 외
				default:
					if (target_shard_data == null)
					{
						child_control.IsVisible = false;
					}
					else
					{
						child_control.IsVisible = true;
					}

					break;
				}
			}
		}

		/// <summary>
		/// 정보 초기화
		/// @param InventoryData target 강화 타겟
		/// </summary>
		public void SetEnchantData(InventoryData target)
		{
			// Recounted below from sockets whose isfree is false; UnlockSlot uses this count to
			// choose between gem and amber pricing.
			unlock_count = 0;
			target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index);

			if (curtab != null)
				curtab.Reset();

			// 스킬 포인트 목록 지움
			Util.AllRemoveChildControl(skill_list);
			// 빙핵 슬롯 목록 지움
			Util.AllRemoveChildControl(shard_list);

			// 장비 정보 초기화
			target_item = target;
			target_back.SpriteName = Util.GetItemRarityFrame(target_data.Rarity);
			target_icon.SpriteName = target_data.IconName;
			target_binding.data = target;
			target_binding.click_binding = ViewInfo;
			Color32 grade_color = Util.GetItemGradeColor(target_data.Grade);
			target_grade.Color = grade_color;
			target_name.Color = grade_color;
			target_name.Text = Util.LocalizedNameString(target_data.Localize);
			target_grade.Text = Util.GetItemGradeString(target_data.Grade, target.transcendence_level);
			target_step.Text = Util.GetItemGradeStep(target_data.Step);

			// 빙핵 슬롯 초기화
			int shard_count = Mathf.Max(target_item.items_socket.Count, target_data.LimitShardSlot);
			for (int i = 0; i < shard_count; i++)
			{
				if (i < target_item.items_socket.Count)
				{
					SocketData shard = target_item.items_socket[i];

					if (shard.isfree == false)
						++unlock_count;

					SetSlotData(shard, false);
				}
				// 잠금 슬롯
				else
				{
					SetSlotData(null, true);
				}
			}

			// 현재 장착 중인 스킬 포인트 초기화
			Dictionary<SkillType, int> skill_point = new Dictionary<SkillType, int>();
			// Every equipped item contributes points. One that shares the target's slot (both
			// EQUIP category, or the same Type) is replaced by the target item, so the summary
			// shows the skills as if the target were worn. The same dictionary is passed by ref to
			// each call.
			List<InventoryData> equipped_items = Player.Instance.InvenMgr.GetEquippedItems();
			int equip_count = equipped_items.Count;
			for (int i = 0; i < equip_count; i++)
			{
				InventoryData equip = equipped_items[i];
				SDataItem equip_item = SystemDataMgr.Instance.ItemMgr.Find(equip.item_index);

				if ((target_data.Category == ItemCategory.EQUIP && equip_item.Category == ItemCategory.EQUIP) ||
					target_data.Type == equip_item.Type)
				{
					AbilityCalculator.GetSkillPoint(target_item, ref skill_point);
				}
				else
				{
					AbilityCalculator.GetSkillPoint(equip, ref skill_point);
				}
			}

			// 스킬 포인트 초기화
			foreach (var skill in skill_point)
			{
				// One row per skill in the dictionary; only its Icon child is set, and the point
				// value appears only through the tooltip.
				dfControl control = skill_list.AddPrefab(skill_prefab);
				control.AllowSignalEvents = false;

				// 데이터 설정
				int childs_count = control.Controls.Count;
				for (int i = 0; i < childs_count; i++)
				{
					dfControl child_control = control.Controls[i];

					switch (child_control.name)
					{
						// 스킬 아이콘
						case "Icon":
							dfSprite sprite = child_control as dfSprite;
							SDataSkill target_skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill.Key);
							sprite.SpriteName = target_skill.IconName;

							Ability ability = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill.Key), skill.Value);

							// Attack speed passes 3 as the ReviseFloatError argument, while every
							// other skill passes 2.
							if (skill.Key == SkillType.ATTACK_SPEED)
								sprite.Tooltip = string.Format(Util.LocalizedTooltipString(skill.Key.ToString()), Util.ReviseFloatError(ability.GetSkillValue(skill.Key), 3));
							else
								sprite.Tooltip = string.Format(Util.LocalizedTooltipString(skill.Key.ToString()), Util.ReviseFloatError(ability.GetSkillValue(skill.Key), 2));

							// The Ability from GetSkillAbility is handed back through
							// RefundAbilityVariable once its value has been read.
							AbilityCalculator.RefundAbilityVariable(ability);
							break;
					}
				}
			}

			// During the tutorial, a rebuild advances the tutorial script.
			if (CampMgr.Instance.IsTutorial == true)
			{
				CampMgr.Instance.PlayTutorialParagraph();
			}
		}

		/// <summary>
		/// 빙핵 장착
		/// @param T data
		/// </summary>
		public void AddShard<T>(T shard)
		{
			// Stored because ConfirmAddShard only receives the popup's bool.
			var ShardData = shard as InventoryData;
			add_shard = ShardData;

			// 골드 체크
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(ShardData.item_index);
			// Gold is only compared with the shard's BuyPrice here and is not deducted by this
			// code.
			if (Player.Instance.Gold < item.BuyPrice)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
				return;
			}

			// 비우고 있는 슬롯
			int childs_count = target_item.items_socket.Count;
			// The confirm popup opens for the first socket with socket_index 0, and only one popup
			// opens. Locked placeholders are not in items_socket, so a full set of sockets ends in
			// the toast.
			for (int i = 0; i < childs_count; i++)
			{
				SocketData shard_item = target_item.items_socket[i];
				if (shard_item.socket_index == 0)
				{
					Popup popup = PopupMgr.AddPopup(PopupType.TWO, ConfirmAddShard);
					SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("ENCHANTSHARD");
					popup.SetData(new string[]
					{
						localize.Name,
						string.Format(localize.Contents, string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)), Util.LocalizedNameString(item.Localize)))
					});
					return;
				}
			}

			CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOT_ENOUHG_SHARD_SLOT"));
		}
		private void ConfirmAddShard(bool is_ok)
		{
			if (is_ok == true)
			{
				// The current socket list is kept in prev_socket so OnAddShard can compare it with
				// the reply and find the changed socket.
				WebController.Instance.AddShard(target_item, add_shard.inven_sn, add_shard.item_index, OnAddShard);
				prev_socket = target_item.items_socket;
			}
		}

		/// <summary>
		/// 빙핵 제거
		/// @param T data
		/// </summary>
		private void PreserveShard<T>(T data)
		{
			var data_info = data as SocketData;
			// Slot and shard index are kept for ConfirmPreserveShard, which receives only a bool.
			target_slot = data_info.socket_arr;
			target_shard = data_info.socket_index;

			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data_info.socket_index);
			// The gem cost is twice the shard grade, so grade 3 costs 6; the same figure appears
			// as the popup's third string.
			if (Player.Instance.Gem < (item.Grade * 2))
			{
				Popup popup = PopupMgr.AddPopup(PopupType.ONE);
				SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("SHORTAGEGEM");
				popup.SetData(new string[]
				{
					localize.Name,
					localize.Contents
				});
				return;
			}

			string[] message = new string[]
			{
				Util.LocalizedNameString("PRESERVESHARD"),
				string.Format(Util.LocalizedContentsString("PRESERVESHARD"), string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)), Util.LocalizedNameString(item.Localize))),
				Util.AppendString(Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(item.Grade * 2))
			};

			Popup popup_ = PopupMgr.AddPopup(PopupType.TWO, ConfirmPreserveShard);
			popup_.SetData(message);
		}
		private void ConfirmPreserveShard(bool is_ok)
		{
			if (is_ok == true)
			{
				// Sends the stored slot and shard index; OnPreserveShard handles the reply.
				WebController.Instance.RemoveShard(target_item, target_shard, target_slot, OnPreserveShard);
			}
		}

		/// <summary>
		/// 빙핵 장착 완료 후처리
		/// </summary>
		private void OnAddShard<T>(T data)
		{
			// 시스템 서버에서 플레이어 데이터 가져오기
			CampMgr.Instance.SetPlayerData();

			// 빙핵 장착
			var buy_data = data as Res_ItemEnchantReg;

			// 빙핵 초기화
			SetEnchantData(buy_data.remain_item);

			// The scan looks for a socket whose socket_arr matches a previous socket but whose
			// index differs, which is the newly filled one. It plays the particle on row
			// socket_arr - 1 and stops at the first match.
			int childs_count = target_item.items_socket.Count;
			for (int i = 0; i < childs_count; i++)
			{
				for (int j = 0; j < childs_count; j++)
				{
					if (target_item.items_socket[i].socket_arr == prev_socket[j].socket_arr && target_item.items_socket[i].socket_index != prev_socket[j].socket_index)
					{
						dfControl control = shard_list.Controls[target_item.items_socket[i].socket_arr - 1];
						particle = Util.PlayParticle("Particle/UI/UI_Imbue_01", control.CachedTransform);

						return;
					}
				}
			}
		}

		/// <summary>
		/// 빙핵 보존 완료 후처리
		/// </summary>
		private void OnPreserveShard<T>(T data)
		{
			// 처리 실패
			if (data == null)
			{
				// A null reply redraws from the current target_item without refreshing player
				// data.
				SetEnchantData(target_item);
				return;
			}

			// 시스템 서버에서 플레이어 데이터 가져오기
			CampMgr.Instance.SetPlayerData();
			
			// 빙핵 제거
			var remove_data = data as Res_ItemEnchantDel;

			// 빙핵 초기화
			SetEnchantData(remove_data.remain_item);
		}

		/// <summary>
		/// 잠금 슬롯 해제
		/// </summary>
		private void UnlockSlot<T>(T data)
		{
			// While fewer than 3 sockets are non-free, unlocking costs gems equal to
			// AddShardSlotPrice times (socket count + 1); for example, a price of 100 with 2
			// sockets costs 300.
			if (unlock_count < 3)
			{
				// 슬롯개방 비용
				int cost = target_data.AddShardSlotPrice * (target_item.items_socket.Count + 1);
				SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("ADDSHARDSLOT");
				string[] content = new string[3];
				content[0] = localize.Name;
				content[1] = string.Format(localize.Contents, cost);
				content[2] = Util.AppendString(localize.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(cost));

				Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmUnlockSlot);
				popup.SetData(content);
			}
			else
			{
				// Beyond that, the amber cost comes from this table: 3 gives 10, 4 gives 30, 5
				// gives 50, 6 gives 75 and 7 gives 100. Any other count leaves 0, which always
				// passes the ownership check below.
				SDataItem amber_item = SystemDataMgr.Instance.ItemMgr.Find(97203);
				int amber_count = 0;
				if (unlock_count == 3)
				{
					amber_count = 10;
				}
				else if (unlock_count == 4)
				{
					amber_count = 30;
				}
				else if (unlock_count == 5)
				{
					amber_count = 50;
				}
				else if (unlock_count == 6)
				{
					amber_count = 75;
				}
				else if (unlock_count == 7)
				{
					amber_count = 100;
				}

				// 호박 아이템이 부족한 경우 패키지 상점으로 바로가기
				if (amber_count <= Player.Instance.InvenMgr.GetOwnItemCount(97203))
				{
					SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("ADDSHARDSLOTBYAMBER");
					string[] content = new string[3];
					content[0] = localize.Name;		// 메시지 보여줄때 타이틀 겸용..
					content[1] = string.Format(localize.Contents, amber_count);
					content[2] = Util.AppendString(localize.Name, '\n', Util.SpriteMarkup(amber_item.IconName), amber_count);
					Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmUnlockSlot);
					popup.SetData(content);
				}
				else
				{
					SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("BUYADDSHARDSLOTPACKAGE");
					string[] content = new string[3];
					content[0] = localize.Name;		// 메시지 보여줄때 타이틀 겸용..
					content[1] = string.Format(localize.Contents, amber_count - Player.Instance.InvenMgr.GetOwnItemCount(97203));
					content[2] = localize.Name;
					Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnGoToShop);
					popup.SetData(content);
				}
			}
		}

		private void OnConfirmUnlockSlot(bool is_ok)
		{
			if (is_ok == true)
			{
				// The gem cost is checked again at confirm time with the same formula as
				// UnlockSlot, while the amber path sends the request without a local check.
				if (unlock_count < 3)
				{
					if (Player.Instance.Gem >= target_data.AddShardSlotPrice * (target_item.items_socket.Count + 1))
						WebController.Instance.UnlockSlot(target_item.inven_sn, OnUnlockSlot);
					else
						CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
				}
				else
				{
					// 호박은 Web에서 확인
					WebController.Instance.UnlockSlotByAmber(target_item.inven_sn, OnUnlockSlotByAmber);
				}
			}
		}

		/// <summary>
		/// 상점 패키지 상품으로 이동
		/// @param bool is_ok 확인 여부
		/// </summary>
		private void OnGoToShop(bool is_ok)
		{
			if (is_ok == true)
			{
				// Opens the shop at the fixed entry 128700.
				CampMgr.Instance.ViewShop(128700);
			}
		}

		/// <summary>
		/// 슬롯 개방 오픈 완료 후처리
		/// </summary>
		private void OnUnlockSlot<T>(T data)
		{
			// 빙핵 강화 정보를 받아옴
			var buy_data = data as Res_BuyShardSlot;

			// 빙핵 초기화
			SetEnchantData(buy_data.item_info);

			// The newly opened slot is taken to be the last socket, so its row is at index socket
			// count minus one after the rebuild.
			dfControl control = shard_list.Controls[target_item.items_socket.Count - 1];
			particle = Util.PlayParticle("Particle/UI/UI_Imbue_01", control.CachedTransform);
		}

		/// <summary>
		/// 슬롯 개방 오픈 완료 후처리
		/// </summary>
		private void OnUnlockSlotByAmber<T>(T data)
		{
			// 빙핵 강화 정보를 받아옴
			var buy_data = data as Res_BuyLimitShardSlot;

			// 빙핵 초기화
			SetEnchantData(buy_data.item_info);

			// Same row lookup as OnUnlockSlot, because the amber unlock also adds the slot as the
			// last socket.
			dfControl control = shard_list.Controls[target_item.items_socket.Count - 1];
			particle = Util.PlayParticle("Particle/UI/UI_Imbue_01", control.CachedTransform);
		}

		/// <summary>
		/// 아이템 정보
		/// @param T data
		/// </summary>
		public void ViewInfo<T>(T data)
		{
			// Receives either the target's InventoryData or a shard's SDataItem, depending on
			// which binding was clicked.
			CampMgr.Instance.ItemInformation(data);
		}

		/// <summary>
		/// 종료시 호출되는 초기화 함수
		/// </summary>
		public void Clear()
		{
			// 현재 선택한 탭 정보
			curtab = null;

			// 스킬 포인트 목록 지움
			skill_list.ScrollToLeft();
			// Scrolling back before removing rows means the next build starts at the left edge.
			Util.AllRemoveChildControl(skill_list);

			// 빙핵 슬롯 목록 지움
			shard_list.ScrollToLeft();
			Util.AllRemoveChildControl(shard_list);

			// 스킬 포인트 프리팹
			skill_prefab = null;

			// 빙핵 슬롯 프리팹
			shard_prefab = null;

			// 파티클
			if (particle != null)
			{
				// Only the particle stored last is destroyed; each new one overwrites the field.
				Destroy(particle);
			}
		}
	}
}
