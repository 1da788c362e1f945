/*
 * Handles one weapon-type tab of character creation. On Select it copies the creation GUI's chosen
 * parts into the spawner and spawns a preview dummy. It then plays the creation animation and
 * gives the dummy's controller and the tab's weapon type back to the GUI. Unselect despawns the
 * dummy.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class GenerateTabControl : TabControl
    {
        public DummySpawner spawner = null;
        public CreateCharacterGUI gui = null;
        public ItemType type;

        public GenerateTabControl() : base() { }

        public override void Select()
        {
            // The cape is reset to 0 on every selection.
            spawner.cape = 0;
            // The weapon is chosen from the GUI by the tab's type. A type not listed here keeps
            // whatever weapon the spawner already held.
            switch(type)
            {
            case ItemType.DGUN:
                spawner.weapon = gui.d_weapon;
                break;
            case ItemType.GUN:
                spawner.weapon = gui.g_weapon;
                break;
            case ItemType.LASER:
                spawner.weapon = gui.s_weapon;
                break;
            case ItemType.LAUNCHER:
                spawner.weapon = gui.l_weapon;
                break;
            case ItemType.SMG:
                spawner.weapon = gui.s_weapon;
                break;
            }
            spawner.head = gui.head;
            spawner.upper = gui.upper;
            spawner.lower = gui.under;
            spawner.gloves = gui.gloves;
            spawner.boots = gui.boots;
            // All parts are assigned before Spawn is called. The spawned object must carry a
            // DummyController for the GUI to receive it.
            GameObject obj = spawner.Spawn();
            DummyController dummy = obj.GetComponent<DummyController>();
            spawner.PlayCreateAni();
            gui.WeaponType = type;
            gui.SetController(dummy);
        }

        public override void Unselect()
        {
            // Removes the dummy so the next selected tab can spawn its own.
            spawner.Despawn();
        }
    }
}
