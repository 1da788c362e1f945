/*
 * Lets the player donate gold, bone or gem to the guild through three sliders, where each slider
 * step costs a fixed number of units of that currency. Show hooks the slider events and runs Init.
 * Init caches the guild level record, shows the guild's coin against its limit and works out each
 * slider's maximum from the player's balance. Slider drags, the up/down/max buttons and the donate
 * buttons all act on the slider value, which SetGoldData, SetBoneData and SetGemData copy into the
 * amount fields. A donate call checks the amount locally, sends it to the server, and its callback
 * refreshes the coin display and the guild tab.
 */
using UnityEngine;

namespace Ire {
    public class DonateGuildCoin : MonoBehaviour {
        public dfPanel panel;

        public dfLabel coin;

        public dfSlider goldAmountSlider;
        public dfSlider boneAmountSlider;
        public dfSlider gemAmountSlider;

        public dfLabel goldAmountLabel;
        public dfLabel boneAmountLabel;
        public dfLabel gemAmountLabel;
        public dfLabel goldPriceLabel;
        public dfLabel bonePriceLabel;
        public dfLabel gemPriceLabel;

        private int goldAmount = 0;
        private int boneAmount = 0;
        private int gemAmount = 0;

        /// <summary>
        /// Highest slider value allowed per currency, set by the Calculate methods; 0 until Init
        /// has run.
        /// </summary>
        private int maxGoldAmount = 0;
        private int maxBoneAmount = 0;
        private int maxGemAmount = 0;

        /// <summary>
        /// Currency cost of one slider step: 1000 gold, 5 bone or 2 gem.
        /// </summary>
        private readonly int goldUnit = 1000;
        private readonly int boneUnit = 5;
        private readonly int gemUnit = 2;

        /// <summary>
        /// Cached by Init and read by the donate methods for LimitGuildCoin.
        /// </summary>
        private SDataGuildLevel guildLevel;

        private GuildInfoTabControl tab;

        public void Show() {
            goldAmountSlider.ValueChanged += OnGoldAmountChanged;
            boneAmountSlider.ValueChanged += OnBoneAmountChanged;
            gemAmountSlider.ValueChanged += OnGemAmountChanged;
            panel.Show();
            Init();
        }

        private void Init() {
            tab = FindObjectOfType<GuildInfoTabControl>();
            // Record for the guild's current level; its LimitGuildCoin caps how much the guild
            // coin may reach through donations.
            guildLevel = SystemDataMgr.Instance.GuildLevelMgr.Find(GuildGUI.Instance.Guild.guild_lev);
            SetCoin();
            InitGoldData();
            InitBoneData();
            InitGemData();
        }

        /// <summary>
        /// Works out the maximum first. SetGoldData then replaces the zeroed amount with whatever
        /// the slider currently holds, so the amount matches the slider rather than staying 0.
        /// </summary>
        private void InitGoldData() {
            CalculateGold();
            goldAmount = 0;
            SetGoldData();
        }

        private void InitBoneData() {
            CalculateBone();
            boneAmount = 0;
            SetBoneData();
        }

        private void InitGemData() {
            CalculateGem();
            gemAmount = 0;
            SetGemData();
        }

        private void SetCoin() {
            SDataGuildLevel guildLevelData = SystemDataMgr.Instance.GuildLevelMgr.Find(GuildGUI.Instance.Guild.guild_lev);
            // Shows the guild's coin as "current / limit", both passed through ConvertNumberForm,
            // with the limit taken from a fresh lookup of the level record rather than the cached
            // field.
            coin.Text = Util.AppendString(Util.ConvertNumberForm(GuildGUI.Instance.Guild.coin), " / "
                , Util.ConvertNumberForm(guildLevelData.LimitGuildCoin));
        }

        private void SetGoldData() {
            goldAmount = (int)goldAmountSlider.Value;
            goldAmountLabel.Text = goldAmount.ToString();
            // The price label shows steps times unit, e.g. 3 steps on the gold slider display 3000
            // gold.
            goldPriceLabel.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(goldAmount * goldUnit));
        }

        private void SetBoneData() {
            boneAmount = (int)boneAmountSlider.Value;
            boneAmountLabel.Text = boneAmount.ToString();
            bonePriceLabel.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), Util.ConvertNumberForm(boneAmount * boneUnit));
        }

        private void SetGemData() {
            gemAmount = (int)gemAmountSlider.Value;
            gemAmountLabel.Text = gemAmount.ToString();
            gemPriceLabel.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(gemAmount * gemUnit));
        }

        private void CalculateGold() {
            // Integer division floors the balance to whole steps, and the result is capped at 100:
            // 2500 gold gives 2, while 250000 gold gives 250 and then 100.
            maxGoldAmount = Player.Instance.Gold / goldUnit;
            maxGoldAmount = Mathf.Min(maxGoldAmount, 100);
        }

        private void CalculateBone() {
            maxBoneAmount = Player.Instance.Bone/ boneUnit;
            maxBoneAmount = Mathf.Min(maxBoneAmount, 100);
        }

        private void CalculateGem() {
            maxGemAmount = Player.Instance.Gem / gemUnit;
            maxGemAmount = Mathf.Min(maxGemAmount, 100);
        }

        public void OnGoldAmountChanged(dfControl control, float value) {
            // A value above the maximum puts the slider back to the maximum and leaves the amount
            // and labels untouched on this call.
            if(value > maxGoldAmount) {
                goldAmountSlider.Value = maxGoldAmount;
                return;
            }
            SetGoldData();
        }

        public void OnBoneAmountChanged(dfControl control, float value) {
            if(value > maxBoneAmount) {
                boneAmountSlider.Value = maxBoneAmount;
                return;
            }
            SetBoneData();
        }

        public void OnGemAmountChanged(dfControl control, float value) {
            if(value > maxGemAmount) {
                gemAmountSlider.Value = maxGemAmount;
                return;
            }
            SetGemData();
        }

        public void UpGoldAmount() {
            // Guarded on the cached amount field so a button press does not push the slider past
            // the maximum or below zero.
            if(goldAmount < maxGoldAmount) {
                goldAmountSlider.Value += 1;
            }
        }

        public void DownGoldAmount() {
            if(goldAmount > 0) {
                goldAmountSlider.Value -= 1;
            }
        }

        public void MaxGoldAmount() {
            goldAmountSlider.Value = maxGoldAmount;
        }

        public void UpBoneAmount() {
            if(boneAmount < maxBoneAmount) {
                boneAmountSlider.Value += 1;
            }
        }

        public void DownBoneAmount() {
            if(boneAmount > 0) {
                boneAmountSlider.Value -= 1;
            }
        }

        public void MaxBoneAmount() {
            boneAmountSlider.Value = maxBoneAmount;
        }

        public void UpGemAmount() {
            if(gemAmount < maxGemAmount) {
                gemAmountSlider.Value += 1;
            }
        }

        public void DownGemAmount() {
            if(gemAmount > 0) {
                gemAmountSlider.Value -= 1;
            }
        }

        public void MaxGemAmount() {
            gemAmountSlider.Value = maxGemAmount;
        }

        public void DonateByGold() {
            // A zero amount sends nothing and shows no toast.
            if(goldAmount <= 0) {
                return;
            }

            // The guild coin check adds the step count, not the currency cost: with coin 95, limit
            // 100 and 6 steps, the donation is refused with a toast.
            if(GuildGUI.Instance.Guild.coin + goldAmount > guildLevel.LimitGuildCoin) {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCEEDGUILDCOIN"));
                return;
            }

            // The balance is checked against steps times unit here as well, since the maximum is
            // only worked out in Init.
            if(Player.Instance.Gold < goldAmount * goldUnit) {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGE_GOLD"));
                return;
            }
            // Sends the currency type and the step count; OnDonateByGold runs when the server
            // answers.
            WebController.Instance.DonateGuildCoin(BMNet.TradeType.Gold, goldAmount, OnDonateByGold);
        }

        /// <summary>
        /// Uses the goldAmount still held from the request for OnDonate, then refreshes player data
        /// and re-reads the gold slider into the labels.
        /// </summary>
        private void OnDonateByGold<T>(T packet) {
            OnDonate(goldAmount);
            CampMgr.Instance.SetPlayerData();
            SetGoldData();
        }

        public void DonateByBone() {
            if(boneAmount <= 0) {
                return;
            }

            if(GuildGUI.Instance.Guild.coin + boneAmount > guildLevel.LimitGuildCoin) {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCEEDGUILDCOIN"));
                return;
            }

            if(Player.Instance.Bone < boneAmount * boneUnit) {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGE_BONE"));
                return;
            }
            WebController.Instance.DonateGuildCoin(BMNet.TradeType.Bone, boneAmount, OnDonateByBone);
        }

        private void OnDonateByBone<T>(T packet) {
            OnDonate(boneAmount);
            CampMgr.Instance.SetPlayerData();
            SetBoneData();
        }

        public void DonateByGem() {
            if(gemAmount <= 0) {
                return;
            }

            if(GuildGUI.Instance.Guild.coin + gemAmount > guildLevel.LimitGuildCoin) {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCEEDGUILDCOIN"));
                return;
            }

            if(Player.Instance.Gem < gemAmount * gemUnit) {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGE_GEM"));
                return;
            }
            WebController.Instance.DonateGuildCoin(BMNet.TradeType.Gem, gemAmount, OnDonateByGem);
        }

        private void OnDonateByGem<T>(T packet) {
            OnDonate(gemAmount);
            CampMgr.Instance.SetPlayerData();
            SetGemData();
        }

        /// <summary>
        /// Plays the coin particle at the coin label, reports the step count to the guild tab found
        /// in Init, and redraws the coin/limit text.
        /// </summary>
        private void OnDonate(int donate) {
            Util.PlayParticle("Particle/UI/UI_Get_Coin_01", coin.CachedTransform);
            tab.OnDonate(donate);
            SetCoin();
        }

        /// <summary>
        /// Only hides the panel; the amounts and the slider handlers stay as they are.
        /// </summary>
        public void Close() {
            panel.Hide();
        }
    }
}
