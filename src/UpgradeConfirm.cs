using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class UpgradeConfirm : MonoBehaviour
    {
        public dfSprite target_back;
        public dfSprite target_icon;
        public dfLabel target_name;
        public dfLabel target_grade;
        public dfLabel target_step;
        public ButtonDataBinding target_binding;

        public dfSprite result_back;
        public dfSprite result_icon;
        public dfLabel result_name;
        public dfLabel result_grade;
        public dfLabel result_step;
        public ButtonDataBinding result_binding;

        public dfProgressBar progress;
        public dfLabel cur_exp;

        public dfScrollPanel materials;

        public dfLabel price;

        public dfPanel weapon;
        public dfPanel armor;

        public dfLabel[] before_weapon;
        public dfLabel[] after_weapon;

        public dfLabel[] before_armor;
        public dfLabel[] after_armor;

        public dfScrollPanel before_skill;
        public dfScrollPanel after_skill;

        public UpgradeRewardConfirm reward_confirm;
        public ChangeTargetItemConfirm change_confirn;

        private InventoryData target_item = null;
        private SDataItem target_data = null;

        private bool max_upgrade = false;
        private bool next_level = false;

        private List<UpgradeInventoryData> stone_list = new List<UpgradeInventoryData>();
        private Dictionary<UpgradeInventoryData, dfLabel> stone_count = new Dictionary<UpgradeInventoryData, dfLabel>();

        private GameObject particle = null;

        private class UpgradeInventoryData
        {
            private int use_amount = 0;
            private InventoryData inven_data = null;
            private SDataItem item_data = null;
            private dfLabel count_label;

            public UpgradeInventoryData(InventoryData inven, SDataItem item, dfLabel label)
            {
                inven_data = inven;
                item_data = item;
                count_label = label;
            }

            public int UseAmount
            {
                get { return use_amount; }
            }

            public InventoryData InvenData
            {
                get { return inven_data; }
            }

            public SDataItem ItemData
            {
                get { return item_data; }
            }

            public bool Use()
            {
                if (use_amount < inven_data.item_count)
                {
                    ++use_amount;
                    UpdateUI();
                    return true;
                }
                return false;
            }

            public bool Use10()
            {
                if (use_amount < inven_data.item_count)
                {
                    use_amount += 10;
                    if (use_amount > inven_data.item_count)
                    {
                        use_amount = inven_data.item_count;
                    }
                    UpdateUI();
                    return true;
                }
                return false;
            }

            public bool Unuse()
            {
                if (use_amount > 0)
                {
                    --use_amount;
                    UpdateUI();
                    return true;
                }
                return false;
            }

            public void Cancel()
            {
                use_amount = 0;
                UpdateUI();
            }

            public int UpgradePrice()
            {
                return use_amount * ItemData.BuyPrice;
            }

            public int UpgradeEXP()
            {
                return use_amount * ItemData.UpgradeExp;
            }

            private void UpdateUI()
            {
                count_label.Text = Util.AppendString(use_amount, " / ", inven_data.item_count);
            }
        }

        public void SetUpgradeData(InventoryData target)
        {
            next_level = false;
            target_item = target;
            target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index);

            SetTargetData();
            SetResultData(target_item, target_data);
            SetList();

            if (target_data.UpgradeIndex != 0)
            {
                float exp = ((float)target.item_exp / (float)target_data.UpgradeExp);
                progress.Value = exp;
                cur_exp.Text = Util.AppendString(Mathf.FloorToInt(exp * 100.0f), '%');
            }
            else
            {
                progress.Value = 1.0f;
                cur_exp.Text = "100%";
                max_upgrade = true;
            }

            price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), 0);

            if (CampMgr.Instance.IsTutorial == true)
            {
                CampMgr.Instance.PlayTutorialParagraph();
            }
        }

        private void SetList()
        {
            GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/UpgradeItem") as GameObject;
            List<InventoryData> owns = null;
            if (target_data.Category == ItemCategory.Weapon)
            {
                owns = Player.Instance.InvenMgr.GetOwnItemsByType(ItemType.UpgradeStone_Weapon);
            }
            else if (target_data.Category == ItemCategory.Armor)
            {
                owns = Player.Instance.InvenMgr.GetOwnItemsByType(ItemType.UpgradeStone_Armor);
            }

            int amount = owns.Count;
            for (int i = 0; i < amount; ++i)
            {
                UpgradeInventoryData material = null;
                InventoryData inven_data = owns[i];

                SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(inven_data.item_index);

                dfControl item = materials.AddPrefab(prefab);
                item.AllowSignalEvents = false;

                Color32 color = Util.GetItemGradeColor(item_data.Grade);

                int count = item.Controls.Count;
                for (int j = 0; j < count; ++j)
                {
                    dfControl control = item.Controls[j];

                    switch (control.name)
                    {
                        case "ItemName":
                            dfLabel label_name = control as dfLabel;
                            label_name.Text = Util.LocalizedNameString(item_data.Localize);
                            label_name.Color = color;
                            break;

                        case "Icon":
                            SDataItem material_data = SystemDataMgr.Instance.ItemMgr.Find(inven_data.item_index);
                            dfSprite icon = control as dfSprite;
                            icon.SpriteName = material_data.IconName;
                            break;

                        case "IconBack":
                            dfSprite icon_back = control as dfSprite;
                            icon_back.SpriteName = Util.GetItemRarityFrame(item_data.Rarity);
                            break;

                        case "Grade":
                            dfLabel grade = control as dfLabel;
                            grade.Text = Util.GetItemGradeString(item_data.Grade, inven_data.transcendence_level);
                            grade.Color = color;
                            break;

                        case "Step":
                            if (item_data.Category == ItemCategory.Weapon || item_data.Category == ItemCategory.Armor)
                            {
                                control.IsVisible = true;
                                dfLabel step = control as dfLabel;
                                step.Text = Util.GetItemGradeStep(item_data.Step);
                            }
                            else
                            {
                                control.IsVisible = false;
                            }
                            break;

                        case "OwnCount":
                            dfLabel count_label = control as dfLabel;
                            int own_count = Player.Instance.InvenMgr.GetOwnItemCount(inven_data.item_index);
                            count_label.Text = Util.AppendString(0, " / ", own_count);
                            material = new UpgradeInventoryData(inven_data, item_data, count_label);
                            break;

                        default:
                            break;
                    }
                }

                stone_list.Add(material);

                ButtonDataBinding binding = item.GetComponent<ButtonDataBinding>();
                binding.click_binding = UseUpgrade;
                binding.long_binding = UseUpgrade10;
                binding.data = material;
            }
        }

        private void SetPreview(int exp, int price)
        {
            SDataItem upgrade_item = null;
            float gage = CheckUpgrade(exp, out upgrade_item);

            progress.Value = gage;
            cur_exp.Text = Util.AppendString(Mathf.FloorToInt(Mathf.Min(1.0f, gage) * 100.0f), '%');
            this.price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(price));
            if (price > Player.Instance.Gold)
            {
                this.price.Color = Color.red;
            }
            else
            {
                this.price.Color = new Color32(255, 194, 29, 255);
            }

            InventoryData upgrade_inven = new InventoryData();
            upgrade_inven.item_index = upgrade_item.Index;
            upgrade_inven.items_skill = target_item.items_skill;
            upgrade_inven.items_socket = target_item.items_socket;
            upgrade_inven.bonusattack = target_item.bonusattack;
            upgrade_inven.bonusabnormal = target_item.bonusabnormal;
            upgrade_inven.bonuselement = target_item.bonuselement;
            upgrade_inven.transcendence_level = target_item.transcendence_level;

            result_binding.data = upgrade_inven;

            SetResultData(upgrade_inven, upgrade_item);
        }

        private float CheckUpgrade(int exp, out SDataItem upgrade_item)
        {
            upgrade_item = target_data;
            int item_exp = target_item.item_exp;

            exp += item_exp;
            max_upgrade = false;
            next_level = false;

            while (upgrade_item.UpgradeExp <= exp)
            {
                if (upgrade_item.UpgradeIndex == 0)
                {
                    max_upgrade = true;
                    return 1.0f;
                }

                exp -= upgrade_item.UpgradeExp;

                upgrade_item = SystemDataMgr.Instance.ItemMgr.Find(upgrade_item.UpgradeIndex);
                next_level = true;
            }

            return ((float)exp / (float)upgrade_item.UpgradeExp);
        }

        private void GetUpgradeData(out int exp, out int price)
        {
            exp = 0;
            price = 0;

            int amount = stone_list.Count;
            for (int i = 0; i < amount; ++i)
            {
                UpgradeInventoryData data = stone_list[i];
                exp += data.UpgradeEXP();
                price += data.UpgradePrice();
            }
        }

        public void ViewInfo<T>(T data)
        {
            if (data is InventoryData)
            {
                CampMgr.Instance.ItemInformation(data as InventoryData);
            }
            else
            {
                UpgradeInventoryData upgrade = data as UpgradeInventoryData;
                CampMgr.Instance.ItemInformation(upgrade.InvenData);
            }
        }

        public void UseUpgrade<T>(T data)
        {
            if (max_upgrade == true)
            {
                return;
            }

            UpgradeInventoryData target = data as UpgradeInventoryData;
            if (target.Use() == true)
            {
                int exp = 0;
                int price = 0;
                GetUpgradeData(out exp, out price);
                SetPreview(exp, price);
            }
            else
            {
                return;
            }
        }

        public void UseUpgrade10<T>(T data)
        {
            if (max_upgrade == true)
            {
                return;
            }

            UpgradeInventoryData target = data as UpgradeInventoryData;
            if (target.Use10() == true)
            {
                int exp = 0;
                int price = 0;
                GetUpgradeData(out exp, out price);
                SetPreview(exp, price);
            }
            else
            {
                return;
            }
        }

        public void AutoSelect()
        {
            if (max_upgrade == true)
            {
                return;
            }

            SDataItem item = null;
            int exp = 0;
            int price = 0;
            GetUpgradeData(out exp, out price);
            CheckUpgrade(exp, out item);

            int grade = item.Grade + 1;

            int total = stone_list.Count;
            for (int i = 0; i < total; ++i)
            {
                stone_list[i].Cancel();
            }

            exp = 0;
            price = 0;

            int select_price = 0;
            int select_index = -1;

            for (int i = 0; i < total; ++i)
            {
                UpgradeInventoryData target = stone_list[i];
                while (target.Use() == true)
                {
                    GetUpgradeData(out exp, out select_price);

                    // 돈이 맞지 않으면?
                    if (select_price > Player.Instance.Gold)
                    {
                        target.Unuse();

                        if (select_index == -1)
                        {
                            CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
                        }

                        // 추천 따위 무시합니다!
                        break;
                    }
                    // 예산(?) 체크!
                    else if (select_index != -1 &&
                        select_price > price)
                    {
                        target.Cancel();

                        // 예산 초과! 추천 없음!
                        break;
                    }

                    CheckUpgrade(exp, out item);

                    // 목표에 도달했으면? 끝!
                    if (item.Grade >= grade)
                    {
                        select_index = i;
                        price = select_price;
                        target.Unuse();

                        // 추천확정
                        break;
                    }
                }
            }

            if (select_index != -1)
            {
                if (select_index != (total - 1))
                {
                    // 재료 리셋
                    stone_list[total - 1].Cancel();
                }
                stone_list[select_index].Use();

                GetUpgradeData(out exp, out price);
                CheckUpgrade(exp, out item);

                SetPreview(exp, price);

                if (CampMgr.Instance.Tutorial_Index == 187010)
                {
                    if (item.UpgradeIndex == 0)
                    {
                        CampMgr.Instance.NextTutorialOverlay();
                    }
                    else
                    {
                        CampMgr.Instance.RepeatTutorialOverlay();
                    }
                }
                else if (CampMgr.Instance.Tutorial_Index == 187173)
                {
                    CampMgr.Instance.NextTutorialOverlay();
                }
            }
            else
            {
                if (CampMgr.Instance.IsTutorial == true)
                {
                    CampMgr.Instance.SkipTutorial();
                }
                GetUpgradeData(out exp, out price);
                CheckUpgrade(exp, out item);

                SetPreview(exp, price);
            }
        }

        public void AllRemove()
        {
            int amount = stone_list.Count;
            for (int i = 0; i < amount; ++i)
            {
                stone_list[i].Cancel();
            }

            SetPreview(0, 0);
        }

        private void SetTargetIcon()
        {
            Color32 color = Util.GetItemGradeColor(target_data.Grade);

            target_back.SpriteName = Util.GetItemRarityFrame(target_data.Rarity);
            target_icon.SpriteName = target_data.IconName;
            target_binding.data = target_item;
            target_binding.click_binding = ViewInfo;

            string text = target_name.Text = result_name.Text = string.Format(Util.ColorMarkup(color), Util.LocalizedNameString(target_data.Localize));
            target_grade.Text = result_grade.Text = Util.GetItemGradeString(target_data.Grade, target_item.transcendence_level);
            target_grade.Color = color;

            if (target_data.Category == ItemCategory.Weapon || target_data.Category == ItemCategory.Armor)
            {
                target_step.IsVisible = true;
                target_step.Text = Util.GetItemGradeStep(target_data.Step);
            }
            else
            {
                target_step.IsVisible = false;
            }
        }

        private void SetTargetData()
        {
            SetTargetIcon();

            if (target_data.Category == ItemCategory.Weapon)
            {
                weapon.IsVisible = true;
                armor.IsVisible = false;

                SetWeaponAbility(target_item, before_weapon);
                SetSkills(target_item, target_data, before_skill);
            }
            else if (target_data.Category == ItemCategory.Armor)
            {
                weapon.IsVisible = false;
                armor.IsVisible = true;

                SetArmorAbility(target_item, before_armor);
                SetSkills(target_item, target_data, before_skill);
            }
        }

        private void SetResultIcon(InventoryData inven, SDataItem item)
        {
            Color32 color = Util.GetItemGradeColor(item.Grade);

            result_back.SpriteName = Util.GetItemRarityFrame(item.Rarity);
            result_icon.SpriteName = item.IconName;
            result_binding.data = inven;
            result_binding.click_binding = ViewInfo;

            string text = result_name.Text = string.Format(Util.ColorMarkup(color), Util.LocalizedNameString(item.Localize));
            result_grade.Text = Util.GetItemGradeString(item.Grade, inven.transcendence_level);
            result_grade.Color = color;

            if (item.Category == ItemCategory.Weapon || item.Category == ItemCategory.Armor)
            {
                result_step.IsVisible = true;
                result_step.Text = Util.GetItemGradeStep(item.Step);
            }
            else
            {
                result_step.IsVisible = false;
            }
        }

        private void SetResultData(InventoryData inven, SDataItem item)
        {
            SetResultIcon(inven, item);
            if (item.Category == ItemCategory.Weapon)
            {
                weapon.IsVisible = true;
                armor.IsVisible = false;

                SetWeaponAbility(inven, after_weapon);

                Util.AllRemoveChildControl(after_skill);
                SetSkills(inven, item, after_skill);
            }
            else if (item.Category == ItemCategory.Armor)
            {
                weapon.IsVisible = false;
                armor.IsVisible = true;

                SetArmorAbility(inven, after_armor);

                Util.AllRemoveChildControl(after_skill);
                SetSkills(inven, item, after_skill);
            }
        }
        
        private void SetWeaponAbility(InventoryData inven, dfLabel[] values)
        {
            Ability ability = AbilityCalculator.GetItemAbility(inven);
            Ability trans = AbilityCalculator.GetTranscendenceAbility(inven);

            int amount = values.Length;
            for (int i = 0; i < amount; ++i)
            {
                dfLabel value = values[i];
                switch (value.name)
                {
                    case "AttackValue":
                        if (trans.AttackPower > 0.0f)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.AttackPower), " (+", Util.ConvertNumberForm(trans.AttackPower), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.AttackPower);
                        }
                        break;

                    case "ElementValue":
                        if (target_data.Ability.ElementType == ElementType.None)
                        {
                            value.Text = "-";
                        }
                        else if (trans.ElementPower > 0.0f)
                        {
                            value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target_data.Ability.ElementType, "Power")),
                                Util.ConvertNumberForm(ability.ElementPower), " (+", Util.ConvertNumberForm(trans.ElementPower), ')');
                        }
                        else
                        {
                            value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target_data.Ability.ElementType, "Power")),
                                Util.ConvertNumberForm(ability.ElementPower));
                        }
                        break;

                    case "AbnormalValue":
                        if (target_data.Ability.AbnormalType == AbnormalType.None)
                        {
                            value.Text = "-";
                        }
                        else if (trans.AbnormalPower > 0.0f)
                        {
                            value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target_data.Ability.AbnormalType, "Power")),
                                Util.ConvertNumberForm(ability.AbnormalPower), " (+", Util.ConvertNumberForm(trans.AbnormalPower), ')');
                        }
                        else
                        {
                            value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target_data.Ability.AbnormalType, "Power")),
                                Util.ConvertNumberForm(ability.AbnormalPower));
                        }
                        break;

                    case "CriticalValue":
                        if (trans.CriticalRate > 0)
                        {
                            value.Text = Util.AppendString(Util.ReviseFloatError(ability.CriticalRate, 2), "% (+", Util.ReviseFloatError(trans.CriticalRate, 2), "%)");
                        }
                        else
                        {
                            value.Text = Util.AppendString(Util.ReviseFloatError(ability.CriticalRate, 2), '%');
                        }
                        break;

                    case "ForceValue":
                        if (trans.Force > 0)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.Force), " (+", Util.ConvertNumberForm(trans.Force), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.Force);
                        }
                        break;

                    default:
                        break;
                }
            }

            AbilityCalculator.RefundAbilityVariable(ability);
            AbilityCalculator.RefundAbilityVariable(trans);
        }

        private void SetArmorAbility(InventoryData inven, dfLabel[] values)
        {
            Ability ability = AbilityCalculator.GetItemAbility(inven);
            Ability trans = AbilityCalculator.GetTranscendenceAbility(inven);
            int amount = values.Length;
            for (int i = 0; i < amount; ++i)
            {
                dfLabel value = values[i];
                switch (value.name)
                {
                    case "DefenseValue":
                        value.Text = Util.AppendString(Util.ConvertNumberForm(ability.DefensePower), " (+", Util.ConvertNumberForm(trans.DefensePower), ')');
                        break;

                    case "FireResistValue":
                        value.Text = Util.AppendString(Util.ConvertNumberForm(ability.FireResist), " (+", Util.ConvertNumberForm(trans.FireResist), ')');
                        break;

                    case "WindResistValue":
                        value.Text = Util.AppendString(Util.ConvertNumberForm(ability.WindResist), " (+", Util.ConvertNumberForm(trans.WindResist), ')');
                        break;

                    case "ElectronicResistValue":
                        value.Text = Util.AppendString(Util.ConvertNumberForm(ability.ElectronicResist), " (+", Util.ConvertNumberForm(trans.ElectronicResist), ')');
                        break;

                    case "DarknessResistValue":
                        value.Text = Util.AppendString(Util.ConvertNumberForm(ability.DarknessResist), " (+", Util.ConvertNumberForm(trans.DarknessResist), ')');
                        break;

                    case "StabilityValue":
                        value.Text = Util.AppendString(Util.ConvertNumberForm(ability.Stability), " (+", Util.ConvertNumberForm(trans.Stability), ')');
                        break;

                    default:
                        break;
                }
            }

            AbilityCalculator.RefundAbilityVariable(ability);
            AbilityCalculator.RefundAbilityVariable(trans);
        }

        private void SetSkills(InventoryData item, SDataItem item_data, dfScrollPanel panel)
        {
            for (byte i = 0; i < 3; ++i)
            {
                SDataItemLookup.SkillPoint skill = item_data.Lookup.SkillPoints[i];
                if (skill.Type != SkillType.none)
                {
                    AddSkill(panel, i, (i != 0 && !(i == 1 && item_data.Grade >= 11) && !(i == 2 && item_data.Grade >= 21)),
                        skill.Type, skill.Value);
                }
            }

            int amount = item.items_skill.Count;
            for (byte i = 0; i < amount; ++i)
            {
                SkillData skill = item.items_skill[i];
                SkillType type = (SkillType)skill.skill_index;
                if (type != SkillType.none)
                {
                    AddSkill(panel, i, false, type, skill.skill_point);
                }
            }
        }

        private void AddSkill(dfControl panel, byte slot, bool is_lock, SkillType type, int point)
        {
            GameObject prefab = null;
            prefab = ResourcesMgr.LoadResource("UI/Camp/UpgradeSkillPoint") as GameObject;

            dfControl skill = panel.AddPrefab(prefab);
            skill.AllowSignalEvents = false;

            int count = skill.Controls.Count;
            for (int i = 0; i < count; ++i)
            {
                dfControl control = skill.Controls[i];
                switch (control.name)
                {
                    case "Icon":
                        dfSprite icon = control as dfSprite;
                        SDataSkill skill_data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
                        icon.SpriteName = skill_data.IconName;
                        break;
                }
            }
        }

        public void StartUpgrade()
        {
            if (target_data.UpgradeIndex == 0)
            {
#if UNITY_EDITOR
                Debug.Log("이미 최대 단계입니다.");
#endif
                return;
            }

            List<ItemData> materials = new List<ItemData>();

            int amount = stone_list.Count;
            for (int i = 0; i < amount; ++i)
            {
                UpgradeInventoryData upgrade = stone_list[i];

                if (stone_list[i].UseAmount > 0)
                {
                    ItemData item = Util.ToItemData(upgrade.InvenData);
                    item.item_count = upgrade.UseAmount;
                    materials.Add(item);
                }
            }

            if (materials.Count > 0)
            {
                WebController.Instance.UpgradeItem(target_item, materials, OnStartUpgrade);
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOTSELECTEDUPGRADESTONE"));
            }
        }

        private void OnStartUpgrade<T>(T data)
        {
            Res_ItemUpgrade upgrade = data as Res_ItemUpgrade;

            CampMgr.Instance.SetPlayerData();

            if (next_level)
            {
                reward_confirm.Init(Util.LocalizedNameString("UPGRADESUCCESS"), target_item, upgrade.upgrade_item, OnReward);

                if (CampMgr.Instance.IsTutorial == true)
                {
                    CampMgr.Instance.NextTutorialOverlay();
                }
                else
                {
                    target_item = upgrade.upgrade_item;
                }
            }
            else
            {
                if (particle != null)
                {
                    Destroy(particle);
                }

                particle = Util.PlayParticle("Particle/UI/UI_Transendence_01", progress.CachedTransform);
                Clear();
                SetUpgradeData(upgrade.upgrade_item);
            }
        }

        private void OnReward()
        {
            if (CampMgr.Instance.IsTutorial == true)
            {
                Barracks section = CampMgr.Instance.CurSection as Barracks;
                section.CloseUpgrade();
            }
            else
            {
                Clear();
                SetUpgradeData(target_item);
            }
        }

        public void ChangeTargetItem()
        {
            change_confirn.Init(ChangeTargetItemConfirm.ChangeItemFilter.Upgrade, target_item, OnChangeTargetItem);
        }

        private void OnChangeTargetItem(InventoryData inven)
        {
            Clear();
            SetUpgradeData(inven);
        }

        public void Clear()
        {
            max_upgrade = false;
            stone_list.Clear();
            stone_count.Clear();

            materials.ScrollToTop();
            Util.AllRemoveChildControl(materials);

            before_skill.ScrollToLeft();
            after_skill.ScrollToLeft();

            Util.AllRemoveChildControl(before_skill);
            Util.AllRemoveChildControl(after_skill);

            if (particle != null)
            {
                Destroy(particle);
                particle = null;
            }

            change_confirn.Close();
        }
    }
}
