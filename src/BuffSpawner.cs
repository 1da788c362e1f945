/*
 * Rune stone buff pickup inside a Picker. Start links the child stone controller to this spawner.
 * OnPicked, when allowed, gives the buff to the local player, destroys the stone and ends the
 * spawner. OnDie ends the parent Picker. Init and Spawn do nothing, and Spawn returns null.
 */
using UnityEngine;
using BMNet;
namespace Ire
{
    public class BuffSpawner : Spawner
    {
        PickerSpawnedController     runeStone;

        SDataSkill buff;

        private void Start()
        {
            runeStone = GetComponentInChildren<PickerSpawnedController>();
            runeStone.Spawner = this;
        }

        public override void Init()
        {
        }

        public override GameObject Spawn()
        {
            return null;
        }

        public override void OnDie()
        {
            // 해당 부모 픽커를 비활성화 시킨다.
            Picker parent = GetComponentInParent<Picker>();
            parent.End();
        }

        public override void OnEnd()
        {
            base.gameObject.SetActive(false);
        }
        public void VisiblePickerBone()
        {
        }

        public void OnPicked()
        {
            // When GameCore is initialized, the pickup needs at least one Bone, State.None and the
            // Play process (a null GM skips the process check), and it reports the consumable use
            // to the web controller; otherwise the buff is applied with no checks and no state
            // change.
            if (GameCore.IsInitialized)
            {
                if (Player.Instance.Bone <= 0)
                {
                    PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
                    return;
                }

                if (curState != State.None)
                    return;

                if (GM != null && GM.CurProcess != GameMgr.GameProcess.Play)
                    return;

                GM.LocalPlayer.AddBuff(buff);
                GM.LocalPlayer.ResetAbility();

                if (runeStone != null)
                    runeStone.HP.KillMySelf(DestructionType.Normal);

                // After End is set, a second pick returns at the State.None check.
                SetState(State.End);
                if (GameCore.IsInitialized)
                    WebController.Instance.UseConsumable(ItemType.BUFFITEM, TradeType.SHOP, null);
            }
            else
            {
                GM.LocalPlayer.AddBuff(buff);
                GM.LocalPlayer.ResetAbility();

                if (runeStone != null)
                    runeStone.HP.KillMySelf(DestructionType.Normal);
            }
        }
    }
} // namespace Ire
