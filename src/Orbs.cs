/*
 * Spawns a group of orbs by cloning its first child. Every active Orb child then gets a random yaw
 * and a start delay staggered by 0.1 s per index. Each pickup removes that orb from the list, and
 * the whole group despawns after the last one.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire {

public class Orbs : MonoBehaviour {
	protected float amount_per_orb;
	protected MoveController targetController;
	private List<Orb> orbs = new List<Orb>();
	public Orbs() {
	}
	public void Init ( MoveController target, int orb_count, float amount ) 
	{
		targetController = target;
		Transform tTransform = transform;
		// The first child is a template and is deactivated, so GetComponentsInChildren, which
		// excludes inactive objects, skips it.
		Transform t = tTransform.GetChild(0);
		if (t != null ) {
			t.gameObject.SetActive(false);
			for (int i = 0; i < orb_count; i++) {
				Transform newOrb = Object.Instantiate<Transform>(t);
				if (newOrb != null) {
					newOrb.gameObject.SetActive(true);
					newOrb.parent = tTransform;
					newOrb.localPosition = Vector3.zero;
					newOrb.localRotation = Quaternion.identity;
				}
			}
		}
        
        Vector3 forward = tTransform.forward;
        Orb[] childOrbs = GetComponentsInChildren<Orb>(false);
		for (int i = 0; i < childOrbs.Length; i++)
        {
            Orb curOrb = childOrbs[i];
            Vector3 base_forward = Quaternion.Euler(0, (float)Random.Range(0, 360), 0) * forward;
            curOrb.Init(this, base_forward, target, 0.1f * i);
			orbs.Add(curOrb);
        }
		// Splits the amount evenly; e.g. 100 over 4 orbs gives 25 each.
		amount_per_orb = amount / orb_count;
    }

	public virtual void OnPickup(Orb orb) {
		orbs.Remove(orb);
		if (orbs.Count == 0) {
			Pools.Despawn(gameObject);
		}
	}
}

} // namespace Ire
