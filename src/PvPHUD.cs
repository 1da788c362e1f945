/*
 * Drives the HUD for one-on-one matches. It shows the local player and a single opponent side by
 * side, each with bars, name and ping, and adds a round timer, round points and a round intro.
 * Start casts gm to FriendShipMatchMgr into mgr. The round, ping and per-frame update code all
 * read mgr, so they depend on Start having run. InitHP records the opponent and InitPlayerGauge
 * records the local player. After that, Update copies both sides' values into their bars every
 * frame. Auto play and skill slots are switched off or left empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class PvPHUD : PlayerHUD
    {
        // 상단 타이머
        public dfLabel timer;

        // 나(좌측)
        public dfLabel playerName;
		/// <summary>
		/// Icon and millisecond text for the local player's ping, set by SetPing from Update.
		/// </summary>
		public dfSprite playerPing;
		public dfLabel playerPingValue;

        // 상대(우측)
        public dfSprite enemyPing;
		public dfLabel enemyPingValue;
        public dfLabel enemyName;
        /// <summary>
        /// Opponent bars that Update refills every frame once InitHP has set enemy.
        /// </summary>
        public dfProgressBar enemyHP;
        public dfProgressBar enemyST;
        public dfProgressBar enemyStability;

        // 포인트
        public dfSprite[] myPoint;
        /// <summary>
        /// EndRound marks at most the first two sprites of each array, so each needs at least two
        /// entries.
        /// </summary>
        public dfSprite[] enemyPoint;

        // 타이틀 연출(Round 1, Fight)
        public dfTweenGroup titleTween;
        /// <summary>
        /// Cached by SetTitle from the title panel child named "Title"; PlayRoundMessage writes the
        /// round text into it.
        /// </summary>
        private dfLabel titleLabel;

        /// <summary>
        /// Set by InitHP when it receives a NetPlayerController; stays null until then, and Update
        /// skips the opponent side while it does.
        /// </summary>
        private NetPlayerController enemy;
        /// <summary>
        /// Set in Start; null if gm is not a FriendShipMatchMgr.
        /// </summary>
        private FriendShipMatchMgr mgr;

        protected override void Start()
        {
            if (GameCore.IsInitialized && GameMgr.game_data != null)
            {
                BMNet.InventoryData item = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons);
                SDataItem sitem = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
                // The weapon type comes from the item data of the equipped weapon slot.
                weapon_type = sitem.Type;
            }
            else
            {
                BMNet.InventoryData item = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons);
                SDataItem sitem = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
                weapon_type = sitem.Type;
            }

            // Points the shared PlayerHUD instance at the HUD found in the scene.
            PlayerHUD.m_Instance = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;
            mgr = gm as FriendShipMatchMgr;

            aim.mainCamera = Camera.main;
            CancelAim();
            OnCancelCharge();
            toast_prefab = ResourcesMgr.LoadResource("UI/HUD/ToastText") as GameObject;

            if (GameCore.IsInitialized)
            {
                StartCoroutine(VisibleNoticeToast());
            }

            // SetTitle caches the title label and keeps the title panel hidden until a round
            // starts.
            titlePanel.IsVisible = false;
            SetTitle();

            if (GameCore.IsInitialized)
            {
                bool my_state = true;
                // The saved zoom choice is applied only when a value was loaded; with nothing
                // saved the camera keeps its zoom.
                if (SaveDataMgr.LoadUserData<bool>("?tag=ZOOMOUT", out my_state))
                {
                    if (my_state)
                    {
                        gm.LocalPlayer.CameraMan.ZoomOutCamera();
                    }
                    else
                    {
                        gm.LocalPlayer.CameraMan.ZoomInCamera();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first child named "Title"; if there is none, titleLabel stays null and
        /// PlayRoundMessage cannot set the round text.
        /// </summary>
        protected override void SetTitle()
        {
            for (int i = this.titlePanel.Controls.Count, index = 0; index < i; index++)
            {
                dfControl child = titlePanel.Controls[index];
                if (child.name.Equals("Title"))
                {
                    titleLabel = child as dfLabel;
                    break;
                }
            }

            titlePanel.IsVisible = false;
        }

        public override IEnumerator PlayTitle()
        {
            yield return null;
        }

        /// <summary>
        /// Runs the intro as a coroutine. The receiver is called after delay1 plus delay2 seconds
        /// of scaled time, so 1.5 and 1 call it 2.5 s later.
        /// </summary>
        public void PlayRound(System.Action receiver, float delay1, float delay2)
        {
            StartCoroutine(PlayRoundMessage(receiver, delay1, delay2));
        }

        /// <summary>
        /// Shows the HUD, then the round number for delay1 seconds and "FIGHT" for delay2 seconds.
        /// It hides the panel before handing control back to the receiver.
        /// </summary>
        private IEnumerator PlayRoundMessage(System.Action receiver, float delay1, float delay2)
        {
            VisibleHUD();
            SetCombo();
            titlePanel.IsVisible = true;

            titleLabel.Text = string.Format(Util.LocalizedNameString("ROUNDCOUNT"), mgr.CurRound);
            titleTween.Play();
            yield return new WaitForSeconds(delay1);
            titleLabel.Text = Util.LocalizedNameString("FIGHT");
            // Reset makes the tween replay from the start for the second text.
            titleTween.Reset();
            titleTween.Play();
            yield return new WaitForSeconds(delay2);
            titlePanel.IsVisible = false;

            receiver.Invoke();
        }

        /// <summary>
        /// Marks round points from the current scores, capped at two per side, so a score of 3
        /// marks two sprites. Sprites are only ever set to checked here. The receiver goes to the
        /// round-end popup.
        /// </summary>
        public void EndRound(System.Action<bool> receiver)
        {
            int point;

            point = Mathf.Min(mgr.GetMyScore(), 2);
            for (int i = 0; i < point; i++)
            {
                myPoint[i].SpriteName = "Frame_RoundPoint_Check";
            }

            point = Mathf.Min(mgr.GetOtherScore(), 2);
            for (int i = 0; i < point; i++)
            {
                enemyPoint[i].SpriteName = "Frame_RoundPoint_Check";
            }

            Popup popup = PopupMgr.AddPopup(PopupType.PVPROUNDEND, receiver);
            popup.SetData(null);
		}

        #region Gestures

        /// <summary>
        /// Auto play is unavailable in PvP: the toggle only stops it, and starting and stopping
        /// both leave gm.Auto_Play false.
        /// </summary>
        public override void OnAutoPlay()
		{
            StopAutoPlay();
        }

        protected override void StartAutoPlay()
        {
            gm.Auto_Play = false;
        }

        protected override void StopAutoPlay()
        {
            gm.Auto_Play = false;
        }

        public override void AutoPlay(bool enable, bool auto)
		{
			// The arguments are ignored; the state is always Disable.
			autoState = AutoState.Disable;
		}

        public override void HideAutoPlay()
        {            
        }

        #endregion

        /// <summary>
        /// Keeps the player for Update. With a guild set, the emblem sprite markup and guild name
        /// sit on a line above the player name.
        /// </summary>
        public override void InitPlayerGauge(PlayerController player)
        {
            this.player = player;
            
            string guildEmblem = string.IsNullOrEmpty(Player.Instance.Guild) ? string.Empty : Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(Player.Instance.Emblem)), '\n', Player.Instance.Guild);
            playerName.Text = Util.AppendString(guildEmblem, ' ', Player.Instance.Name);

            hp.ProgressColor = Util.GetAbnormalHPColor(AbnormalType.None);
        }

        /// <summary>
        /// Only a NetPlayerController is used, and it becomes the opponent; later calls replace it.
        /// Its name gets the same guild layout as the player's.
        /// </summary>
        public override void InitHP(MoveController controller)
        {
            if (controller is NetPlayerController)
            {
                enemy = controller as NetPlayerController;
                string guildEmblem = string.IsNullOrEmpty(enemy.GuildName) ? string.Empty : Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(enemy.Emblem)), '\n', enemy.GuildName);
                enemyName.Text = Util.AppendString(guildEmblem, ' ', enemy.Comrade_Name);

                enemyHP.ProgressColor = Util.GetAbnormalHPColor(AbnormalType.None);
            }
        }

        /// <summary>
        /// Only the opponent's HP bar changes color; other controllers are ignored.
        /// </summary>
        public override void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal)
        {
            if (controller is NetPlayerController)
            {
                enemyHP.ProgressColor = Util.GetAbnormalHPColor(abnormal);
            }
        }

        /// <summary>
        /// Polls the normalized values each frame instead of reacting to damage events; each side
        /// is skipped until it has been initialized.
        /// </summary>
        protected override void Update()
        {
            if (player != null)
            {
                hp.Value = player.HP.NormalizedHP;
                st.Value = player.Stamina.NormalizedST;
                stability.Value = player.Status.NormalizeStability;
				SetPing(playerPing, playerPingValue, mgr.GetMyPing());
            }

            if (enemy != null)
            {
                enemyHP.Value = enemy.HP.NormalizedHP;
                enemyST.Value = enemy.Stamina.NormalizedST;
                enemyStability.Value = enemy.Status.NormalizeStability;
				SetPing(enemyPing, enemyPingValue, mgr.GetEnemyPing());
            }
        }

        #region HUD Skill

        /// <summary>
        /// Skill slots stay empty in PvP.
        /// </summary>
        public override void ClearSkill()
        {
        }

        public override void AddSkill(BMNet.SkillType type, byte grade)
        {
        }

        #endregion

        #region HUD

        public override void ClearHUD()
        {
            hud.SetActive(false);
            // mobile and tablet are optional and only hidden when assigned.
            if (mobile != null)
            {
                mobile.SetActive(false);
            }
            if (tablet != null)
            {
                tablet.SetActive(false);
            }

            ClearToast();
            RemoveEventToast();
        }

        public override void VisibleHUD()
        {
            base.VisibleHUD();
        }

        #endregion

        #region Timer

        /// <summary>
        /// The time is rounded up before display, so 9.2 becomes 10 and stays white, while 8.4
        /// becomes 9 and turns red.
        /// </summary>
        public void SetRemainTime(float time)
        {
            time = Mathf.CeilToInt(time);

            if (time < 10)
            {
                if (time % 2 > 1)
                {
                    timer.IsVisible = false;
                }
                else 
                {
                    timer.IsVisible = true;
                }

                // The red channel grows as time runs out: 9 gives 137, 1 gives 153 and 0 gives
                // 155.
                float red = 135 + (10 - time) * 2;
                timer.Color = new Color32((byte)red, 0, 0, 255);
                timer.BottomColor = new Color32((byte)red, 95, 95, 255);
            }
            else
            {
                timer.Color = Color.white;
                timer.BottomColor = new Color32(95, 95, 95, 255);
            }

            timer.Text = time.ToString();
        }

        #endregion

		#region Ping 
		/// <summary>
		/// Thresholds come from mgr. A ping at or below MinPing gets the first icon, one at or
		/// below MaxPing the second, and anything higher the third. The label shows the number with
		/// "ms", for example "80ms".
		/// </summary>
		public void SetPing(dfSprite icon, dfLabel value, int ping) 
		{
			if (ping <= mgr.MinPing)
			{
				icon.SpriteName = "Icon_Ping_01";
			}
			else if (ping <= mgr.MaxPing)
			{
				icon.SpriteName = "Icon_Ping_02";
			}
			else
			{
				icon.SpriteName = "Icon_Ping_03";
			}
			
			value.Text = Util.AppendString(ping, "ms");
		}
		#endregion

        /// <summary>
        /// The four gesture handlers pass indices 0 to 3 to the local player's PlayGesture.
        /// </summary>
        public void PlayGesture1()
        {
            gm.LocalPlayer.PlayGesture(0);
        }

        public void PlayGesture2()
        {
            gm.LocalPlayer.PlayGesture(1);
        }

        public void PlayGesture3()
        {
            gm.LocalPlayer.PlayGesture(2);
        }

        public void PlayGesture4()
        {
            gm.LocalPlayer.PlayGesture(3);
        }
    }
}
