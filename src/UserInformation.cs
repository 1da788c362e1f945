/*
 * Shows a panel describing another player's character: stats computed from the worn items, a
 * rotatable 3D preview, a list of the worn items and a list of skills summed from them. Init
 * builds a title, clears any earlier content and fills each section in turn. While open, the panel
 * takes over CampMgr's close button, saving its visibility and action so that Close can restore
 * them. Clear hides and empties every section, and Update rotates the preview while a touch drag
 * recorded by OnMouseDown is in progress.
 */
using UnityEngine;
using System;
using System.Linq;

using System.Collections.Generic;
using Util = Ire.Util;

namespace Ire
{
    public class UserInformation : MonoBehaviour {
        /// <summary>
        /// Cache filled lazily by Instance.
        /// </summary>
        static UserInformation instance;
        
        public dfPanel panel;
        public dfLabel tip;
        public dfControl ability;
        public dfScrollPanel item_list;
        public dfScrollPanel skill_list;
        public DummySpawner spawner;
        public Camera previewCamera;
        public MeshRenderer previewBack;
        
        /// <summary>
        /// Set by Init before any section is built; every Set method and RequestFriend read it.
        /// </summary>
        BMNet.OtherCharacterData user;
        /// <summary>
        /// Skill points per skill type summed over the worn items; rebuilt by SetSkillList and
        /// emptied by Clear.
        /// </summary>
        protected Dictionary<BMNet.SkillType, int> skills_point = new Dictionary<BMNet.SkillType, int>();
        /// <summary>
        /// Gates Update, so the preview rotates only between SetPreview and Clear.
        /// </summary>
        protected bool is_view;
        protected Transform character;
        /// <summary>
        /// Last touch position; zero means no drag is in progress.
        /// </summary>
        Vector2 input_pos = Vector2.zero;
        /// <summary>
        /// Close-button visibility saved in Init and restored in Close.
        /// </summary>
        bool backup_close;
        Action backup_action;
        /// <summary>
        /// Called once by Close and then dropped, so it cannot fire twice.
        /// </summary>
        Action receive;
        
        public static UserInformation Instance {
            get {
                // Searches the scene only while the cache is null; if no instance exists, each
                // access searches again and returns null.
                if(instance == null) {
                    instance = GameObject.FindObjectOfType<UserInformation>();
                }
                
                return instance;
            }
        }
        
        public void Init(BMNet.OtherCharacterData user, Action receive = null) {
            this.receive = receive;
            
            // Without a guild, the title is the bracketed character name in one color. With a
            // guild, the guild emblem sprite and the guild name are put in front of the character
            // name, each in its own color markup.
            if(string.IsNullOrEmpty(user.guild_name)) {
                Init(Util.AppendString("[color #FFC21D][", user.character_name, "][/color]"), user);
            }
            else {
                Init(Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(user.guild_emblem)), "[color #658CFF][", user.guild_name, "][/color] [color #FFC21D]", user.character_name, "[/color]"), user);
            }
        }
        
        public void Init(string tip, BMNet.OtherCharacterData user) {
            // Clears first so that the items, skills and preview model of a previously shown user
            // are removed before the new ones are added.
            Clear();
            
            panel.IsVisible = true;
            this.tip.Text = tip;
            this.user = user;
            
            // SetItemList sorts user.wear_item in place, so SetUserInfo and SetPreview, which run
            // before it, see the list in the order it was received.
            SetUserInfo();
            SetPreview();
            SetItemList();
            SetSkillList();
            
            // Saves the visibility before forcing the button visible, so Close can put it back as
            // it was.
            backup_close = CampMgr.Instance.close.IsVisible;
            
            CampMgr.Instance.close.IsVisible = true;
            backup_action = CampMgr.Instance.Close_Action;
            // The previous close action is kept in backup_action and reinstated by Close.
            CampMgr.Instance.SetCloseAction(Close);
        }
        
        void SetUserInfo() {
            // Combined ability of all worn items; every label below reads from it, and it is
            // handed back through RefundAbilityVariable only after the loop.
            var character_ability = AbilityCalculator.GetAbility(user.wear_item);
            var player = SystemDataMgr.Instance.PlayerMgr.FindByExp(user.character_exp);
            BMNet.InventoryData weapon = null;

            // Picks the first worn item whose type is one of the six weapon types; if there is
            // none, weapon stays null and the element and abnormal labels show a dash.
            for(int i = 0, imax = user.wear_item.Count; i < imax; i++) {
                var wear = user.wear_item[i];
                var item = SystemDataMgr.Instance.ItemMgr.Find(wear.item_index, false);
                
                if(item.Type == BMNet.ItemType.Weapon
                  || item.Type == BMNet.ItemType.BluntWeapon
                  || item.Type == BMNet.ItemType.EdgeWeapon
                  || item.Type == BMNet.ItemType.SharpWeapon
                  || item.Type == BMNet.ItemType.ThrowWeapon
                  || item.Type == BMNet.ItemType.MagicWeapon) {
                    weapon = wear;
                    break;
                }
            }

            SDataItem weapon_data = weapon != null ? SystemDataMgr.Instance.ItemMgr.Find(weapon.item_index, false) : null;

            // Labels are matched by object name. Children that are not dfLabel are skipped, and
            // labels with other names are left unchanged.
            for(int i = ability.Controls.Count, j = 0; j < i; j++) {
                dfLabel label = ability.Controls[j] as dfLabel;
                
                if(label == null) {
                    continue;
                }
                
                switch(label.name) {
                    case "Name" :
                        label.Text = user.character_name;
                        break;
                    case "LevelValue" :
                        label.Text = player.Level.ToString();
                        break;
                    case "ExpValue" :
                        // Shows the experience still needed for the next level, End_Exp + 1 minus
                        // the current exp; with End_Exp 999 and exp 950 it shows 50. At the
                        // maximum level it shows 0.
                        if(player.Level < Define.MaxPlayerLv) {
                            label.Text = Util.ConvertNumberForm(player.End_Exp + 1 - user.character_exp);
                        }
                        else {
                            label.Text = "0";
                        }
                        break;
                    case "HPValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetMaxHP(player, character_ability));
                        break;
                    case "STValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetMaxST(player, character_ability));
                        break;
                    case "AttackValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetAttackPower(character_ability));
                        break;
                    case "ElementValue" :
                        // The element type comes from the weapon's item data, while its power
                        // comes from the combined ability of all worn items.
                        ElementType element_type = weapon_data != null ? weapon_data.Ability.ElementType : ElementType.None;
                        if(element_type == ElementType.None) {
                            label.Text = "-";
                        }
                        else {
                            label.Text = Util.AppendString(Util.LocalizedNameString(element_type.ToString()), ' ', Util.ConvertNumberForm(AbilityCalculator.GetElementPower(element_type, character_ability)));
                        }
                        break;
                    case "AbnormalValue" :
                        AbnormalType abnormal_type = weapon_data != null ? weapon_data.Ability.AbnormalType : AbnormalType.None;
                        if(abnormal_type == AbnormalType.None) {
                            label.Text = "-";
                        }
                        else {
                            label.Text = Util.AppendString(Util.LocalizedNameString(abnormal_type.ToString()), ' ', Util.ConvertNumberForm(AbilityCalculator.GetAbnormalPower(abnormal_type, character_ability)));
                        }
                        break;
                    case "CriticalValue" :
                        // The critical rate goes through ReviseFloatError with 2 and gets a
                        // percent sign appended, unlike the other values, which use
                        // ConvertNumberForm.
                        label.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetCriticalRate(character_ability), 2), '%');
                        break;
                    case "ForceValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetForce(player, character_ability));
                        break;
                    case "DefenseValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetDefensePower(character_ability));
                        break;
                    case "StabilityValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetStability(player, character_ability));
                        break;
                    case "FireResistValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetResist(ElementType.Fire, character_ability));
                        break;
                    case "WindResistValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetResist(ElementType.Wind, character_ability));
                        break;
                    case "ElectronicResistValue" :
                       label.Text = Util.ConvertNumberForm(AbilityCalculator.GetResist(ElementType.Electronic, character_ability) );
                        break;
                    case "DarknessResistValue" :
                        label.Text = Util.ConvertNumberForm(AbilityCalculator.GetResist(ElementType.Darkness, character_ability) );
                        break;
                }
            }
            
            // Runs after every label has been filled; character_ability is not read after this
            // call.
            AbilityCalculator.RefundAbilityVariable(character_ability);
        }
        
        void SetPreview() {
            previewBack.material = ResourcesMgr.LoadResource("UI/Camp/Back 3") as Material;
            List<SDataItem> items = new List<SDataItem>();
            
            // One item-data entry per worn item, in the current wear_item order.
            for(int i = 0; i < user.wear_item.Count; i++) {
                items.Add(SystemDataMgr.Instance.ItemMgr.Find(user.wear_item[i].item_index, false));
            }
            
            spawner.SetItems(items);
            spawner.visible_cape = true;
            // Despawns before spawning so the previous user's model is removed first.
            spawner.Despawn();
            
            var character = spawner.Spawn();
            
            // The player material is applied only in the camp and guild scenes.
            if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild) {
                CampMgr.Instance.SetPlayerMaterial(character);
            }
            
            // Kept for RotatePreview, which turns this transform.
            this.character = character.transform;

            // Enables both the Update rotation and the camera that renders the preview.
            is_view = true;
            previewCamera.enabled = true;
        }
        
        void SetItemList() {
            GameObject item_prefab = ResourcesMgr.LoadResource("UI/Camp/FriendItem") as GameObject;
            
            // Sorts the user's own list in place, so SetSkillList and any later reader of this
            // user object see the sorted order.
            user.wear_item.Sort(new InventoryMgr.SortByType());
            
            for(int i = user.wear_item.Count, j = 0; j < i; j++) {
                BMNet.InventoryData data = user.wear_item[j];
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data.item_index, false);
                // Adds one row per worn item; signal events are turned off on each row.
                dfControl control = item_list.AddPrefab(item_prefab);
                control.AllowSignalEvents = false;
                // The same grade color is applied to both the name and the grade labels of this
                // row.
                Color32 grade_color = Util.GetItemGradeColor(item.Grade);
                
                for(int k = control.Controls.Count, l = 0; l < k; l++) {
                    dfControl obj = control.Controls[l];
                    
                    // Children are dispatched by name. Element and Abnormal are hidden when the
                    // item has no such type; otherwise their sprite name is built from
                    // "Icon_Stat_", the type and "Power".
                    switch(obj.name) {
                        case "Icon" :
                            dfSprite icon = obj as dfSprite;
                            icon.SpriteName = item.IconName;
                            
                            break;
                        case "Element" :
                            if(item.Ability.ElementType == ElementType.None) {
                                obj.IsVisible = false;
                            }
                            else {
                                dfSprite element = obj as dfSprite;
                                element.SpriteName = Util.AppendString("Icon_Stat_", item.Ability.ElementType, "Power");
                            }
                            
                            break;
                        case "Abnormal" :
                            if(item.Ability.AbnormalType == AbnormalType.None) {
                                obj.IsVisible = false;
                            }
                            else {
                                dfSprite abnormal = obj as dfSprite;
                                abnormal.SpriteName = Util.AppendString("Icon_Stat_", item.Ability.AbnormalType, "Power");
                            }
                            
                            break;
                        case "Background" :
                            dfSprite background = obj as dfSprite;
                            background.SpriteName = Util.GetItemRarityFrame(item.Rarity);
                            
                            break;
                        case "Name" :
                            dfLabel name = obj as dfLabel;
                            name.Text = Util.LocalizedNameString(item.Localize);
                            name.Color = grade_color;
                            
                            break;
                        case "Grade" :
                            dfLabel grade = obj as dfLabel;
                            grade.Text = Util.GetItemGradeString(item.Grade, data.transcendence_level);
                            grade.Color = grade_color;
                            
                            break;
                        case "Step" :
                            // Step is set visible or hidden explicitly in both branches; only
                            // Equipment and Accessories items show a step.
                            if(item.Category == BMNet.ItemCategory.Equipment
                               || item.Category == BMNet.ItemCategory.Accessories) {
                                obj.IsVisible = true;
                                dfLabel step = obj as dfLabel;
                                step.Text = Util.GetItemGradeStep(item.Step);
                            }
                            else {
                                obj.IsVisible = false;
                            }
                            
                            break;
                    }
                }
                
                // The row's ButtonDataBinding carries this InventoryData, so a click passes it to
                // SelectItem and on to CampMgr.ItemInformation.
                var behaviour = control.GetComponent<ButtonDataBinding>();
                behaviour.data = data;
                behaviour.click_binding = SelectItem;
            }
            
            item_prefab = null;
        }
        
        void SetSkillList() {
            // GetSkillPoint receives the dictionary by ref for every worn item, so it is emptied
            // first to keep an earlier user's points out.
            skills_point.Clear();
            
            for(int i = user.wear_item.Count, j = 0; j < i; j++) {
                BMNet.InventoryData wear = user.wear_item[j];
                AbilityCalculator.GetSkillPoint(wear, ref skills_point);
            }
            
            GameObject skill_prefab = ResourcesMgr.LoadResource("UI/Camp/FriendSkill") as GameObject;
            
            // Rows are ordered by points, highest first, and entries of zero or less are skipped;
            // {A:3, B:0, C:5} yields rows C then A.
            foreach(var iter in skills_point.OrderByDescending(skill => skill.Value)) {
                if(iter.Value <= 0) {
                    continue;
                }
                
                dfControl control = skill_list.AddPrefab(skill_prefab);
                control.AllowSignalEvents = false;
                Ability skill_ability = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(iter.Key), iter.Value);
                
                // CriticalPow passes 3 to ReviseFloatError for its tooltip value, while every
                // other skill passes 2.
                if(iter.Key == BMNet.SkillType.CriticalPow) {
                    control.Tooltip = string.Format(Util.LocalizedTooltipString(iter.Key.ToString()), Util.ReviseFloatError(skill_ability.GetSkillValue(iter.Key), 3));
                }
                else {
                    control.Tooltip = string.Format(Util.LocalizedTooltipString(iter.Key.ToString()), Util.ReviseFloatError(skill_ability.GetSkillValue(iter.Key), 2));
                }
                
                // Handed back once the tooltip text has been built; skill_ability is not used
                // after this.
                AbilityCalculator.RefundAbilityVariable(skill_ability);
                
                for(int k = control.Controls.Count, l = 0; l < k; l++) {
                    dfControl obj = control.Controls[l];
                    
                    switch(obj.name) {
                        case "Sprite" :
                            dfSprite icon_sprite = obj as dfSprite;
                            SDataSkill data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(iter.Key);
                            icon_sprite.SpriteName = data.IconName;
                            
                            break;
                        case "Name" :
                            dfLabel name = obj as dfLabel;
                            name.Text = Util.LocalizedNameString(iter.Key.ToString());
                            
                            break;
                    }
                }
            }
            
            skill_prefab = null;
        }
        
        /// <summary>
        /// Generic so it can be assigned to click_binding, an Action&lt;object&gt;; T is inferred
        /// as object.
        /// </summary>
        void SelectItem<T>(T data) {
            CampMgr.Instance.ItemInformation(data);
        }
        
        /// <summary>
        /// Clear hides this stats area, so each Init starts with it hidden until toggled.
        /// </summary>
        public void ToggleInfo() {
            ability.IsVisible = !ability.IsVisible;
        }
        
        public void RequestFriend() {
            // Sends the shown user's serial number and name, with OnRequest as the response
            // handler.
            WebController.Instance.RequestFriend(user.character_sn, user.character_name, OnRequest);
        }
        
        public void OnRequest<T>(T data) {
        }
        
        public void Close() {
            // Acts only while the panel is visible, so repeated calls restore CampMgr and fire
            // receive only once.
            if(panel.IsVisible) {
                Clear();
                
                CampMgr.Instance.SetCloseAction(backup_action);
                backup_action = null;
                
                CampMgr.Instance.close.IsVisible = backup_close;
                
                if(receive != null) {
                    receive.Invoke();
                    receive = null;
                }
            }
        }
        
        /// <summary>
        /// Hides and empties the panel but leaves CampMgr's close button alone; only Close restores
        /// that.
        /// </summary>
        public void Clear() {
            panel.IsVisible = false;
            ability.IsVisible = false;
            is_view = false;
            previewCamera.enabled = false;
            
            spawner.Despawn();
            Util.AllRemoveChildControl(item_list);
            
            skills_point.Clear();
            Util.AllRemoveChildControl(skill_list);
        }
        
        public void OnMouseDown() {
            // Records the starting point of a drag; GetInputPosition returns zero when there is no
            // touch, so without a touch no drag starts.
            input_pos = GetInputPosition();
        }
        
        public void OnMouseUp() {
            // A zero position ends the drag in Update.
            input_pos = Vector3.zero;
        }
        
        void Update() {
            if(!is_view) {
                return;
            }
            
            // The delta is the previous position minus the current one, so a finger moving 20
            // pixels right gives delta.x of -20 and turns the model by -20 degrees; the current
            // position then becomes the new reference.
            if(input_pos != Vector2.zero) {
                Vector2 new_pos = GetInputPosition();
                RotatePreview(input_pos - new_pos);
                input_pos = new_pos;
            }
        }

        Vector2 GetInputPosition() {
            Vector2 position = Vector2.zero;

            // Only the first touch is read; the method returns zero when nothing touches the
            // screen.
            if(Input.touchCount > 0) {
                position = Input.GetTouch(0).position;
            }

            return position;
        }
        
        void RotatePreview(Vector2 delta_pos) {
            // Rebuilds the rotation as a pure yaw from the current Y Euler angle plus delta.x
            // degrees, which discards any X or Z tilt of the local rotation.
            character.localRotation = Quaternion.AngleAxis(character.localRotation.eulerAngles.y + delta_pos.x, Vector3.up);
        }
    }
}
