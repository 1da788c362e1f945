/*
 * Tombstone pickup that summons a companion for a Bone cost. Start links the child tombstone to
 * this spawner. OnPicked checks, online, the companion, Bone balance, state and game process, then
 * reports the purchase; it then spawns, destroys the tombstone and moves to Encounter.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class DespairCompanionSpawner : CompanionSpawner
    {
        PickerSpawnedController     tombStone;

        void Start()
        {
            tombStone           = GetComponentInChildren<PickerSpawnedController>();
            tombStone.Spawner   = this;
        }

        public void OnPicked()
        {
            if (GameCore.IsInitialized)
            {
                if (companion_sn <= 0)
                {
                    PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("NOFRIENDS"));
                    return;
                }

                var itemData = SystemDataMgr.Instance.ItemMgr.Find(96001);

                // Online, Bone must be at least the BuyPrice of item 96001; offline every check is
                // skipped.
                if (Player.Instance.Bone >= itemData.BuyPrice)
                {
                    if (curState != State.None)
                        return;

                    if (GM != null && GM.CurProcess != GameMgr.GameProcess.Play)
                        return;

                    WebController.Instance.UseConsumableForDespair(ItemType.BONEITEM, TradeType.SHOP, null);
                }
                else
                {
                    PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
                    return;
                }
            }

            // Spawn returns null when the game is ending, and the tombstone is still destroyed in
            // that case.
            Spawn();

            if (tombStone != null)
                tombStone.HP.KillMySelf(DestructionType.Normal);

            SetState(Spawner.State.Encounter);
        }
    }
}
