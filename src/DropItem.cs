/*
 * Pooled pickup that holds dropped item data and waits a short delay. Once the local player is in
 * range it flies toward them and hands its items to the game manager. State goes Play, Pull, Pick;
 * Init starts the cycle, and End pushes the instance onto a static stack that CreateObject reuses.
 * ClearPool drops both the cached prefab and the stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire {

public class DropItem : MonoBehaviour {
	private static GameObject		drop_prefab = null;
	private static Stack<DropItem>	pool = new Stack<DropItem>();

	/// <summary>
	/// A pooled instance is only repositioned here; Init must be called again to reset its items,
	/// delay and state.
	/// </summary>
	public static DropItem CreateObject(Vector3 pos) {
		if (pool.Count > 0) {
			DropItem d = pool.Pop();
			d.cachedTransform.position = pos;
			return d;
		}
		if (drop_prefab == null) {
			drop_prefab = ResourcesMgr.LoadResource("Entity/DropItem") as GameObject;
		}
		GameObject go = Instantiate(drop_prefab, pos, Quaternion.identity) as GameObject;
		DropItem d2 = go.GetComponent<DropItem>();
		d2.cachedTransform = d2.transform;
		return d2;
	}
	public static void ClearPool() {
		drop_prefab = null;
		pool.Clear();
	}


	enum State {
		None,
		Play,
		Pull,
		Pick
	}

	private BMNet.ItemData[] items = null;
	public ParticleSystem idle_particle;
	public ParticleSystem pick_particle;

	private float	delayPickup = 1f;
	private float speed;
	private float accel = 1.2f;
	private float minimumDistance = 1.5f;
	private float sqrMinimumDistance;
	private float delay = 1f;
	GameMgr gm;
	
	State state = State.None;
	private PlayerController localPlayer;
	private Transform cachedTransform;
	
	readonly string pick_sound = "Item_Get";
    readonly string epick_sound = "Item_Get2";
	void Awake() {
		gm = Util.GetGameManager();
		sqrMinimumDistance = minimumDistance * minimumDistance;
	}
	public void Init(BMNet.ItemData[] drops_data) {
		delayPickup = delay;
		items = drops_data;
		Play();
	}

	public void Init(BMNet.ItemData drop_data) {
		delayPickup = delay;
		items = new BMNet.ItemData[] { drop_data };
		Play();
	}

	void Update() {
		switch (state) {
		case State.Play:
			delayPickup -= Time.deltaTime;
			if (delayPickup <= 0f) {
				if (localPlayer != null) {
					// Pull range is the 1.5 minimum plus 10, extended by a hundredth of the
					// PickupDistance skill value; e.g. a skill value of 200 gives 11.5 + 2 = 13.5.
					float adv_pickup_dist = minimumDistance + 10f;
					float skill_value	= localPlayer.Ability.GetSkillValue(SkillType.PickupDistance);
					if (skill_value > 0) {
						adv_pickup_dist += skill_value * 0.01f;
					}
					float dist = Vector3.Distance(cachedTransform.position, localPlayer.CachedTransform.position);
					if (dist < adv_pickup_dist ) {
						speed = 0.1f;
						state = State.Pull;
					}
				}

				// Once the delay runs out it stays at zero, so an out-of-range drop rechecks
				// distance every frame.
				delayPickup = 0f;
			}
			break;
		case State.Pull:
			// Aims half a unit above the player. speed starts at 0.1 and grows by 1.2 each frame
			// until the drop is inside the 1.5-unit radius.
			Vector3 to_dir =  localPlayer.CachedTransform.position;
			to_dir.y = to_dir.y + 0.5f;
			Vector3 diff = to_dir - cachedTransform.position;
			
			if (diff.sqrMagnitude > sqrMinimumDistance) {
				var force = diff.normalized * speed * Time.deltaTime;
				cachedTransform.Translate(force);
				speed += accel;
			} 
			else {
				PickUp();
			}
			break;
		case State.Pick:
			break;
		}
	}
	
	void Play() {
		if (gm != null) {
			localPlayer = gm.LocalPlayer;
		}
		state = State.Play;

		idle_particle.Play(true);
	}

	void PickUp() {
		state = State.Pick;
		idle_particle.Clear(true);
		idle_particle.Stop(true);
		pick_particle.Play(true);

		// After the game has ended the pick effect still plays, but items are not granted and the
		// instance is not pushed back to the pool.
		if (gm.CurProcess == GameMgr.GameProcess.End) {
			return;
		}

		gm.PickUp(items);

        // 사용자 아이템 중에서 등급이 epic 이상일 경우 다르게 출력
        bool upper_than_epic = false;
        for (int i = 0, cnt = items.Length; i < cnt; ++i)
        {
            BMNet.ItemData itm_data = items[i];
            SDataItem s_item_data = SystemDataMgr.Instance.ItemMgr.Find(itm_data.item_index, false);
            // Any item of grade 14 or higher selects the alternate pickup sound.
            if (s_item_data.Grade >= 14)
            {
                upper_than_epic = true;
                break;
            }
        }

        if (upper_than_epic)
        {
            AudioController.Play(epick_sound);
        }
        else
        {
            AudioController.Play(pick_sound);
        }

        End();
	}
	/// <summary>
	/// Only pushes this instance onto the stack; the GameObject stays in the scene in state Pick
	/// until reused.
	/// </summary>
	void End() {
		pool.Push(this);
	}
}

} // namespace Ire
