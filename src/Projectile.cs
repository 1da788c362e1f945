/*
 * Dummy variant used as a trigger hit volume. Init puts it on the projectile layer with a trigger
 * collider that the base leaves disabled. On enables the collider and adds a kinematic Rigidbody,
 * and Off disables the collider again.
 */
using UnityEngine;

namespace Ire {
public class Projectile : Dummy {

    public Projectile() {
	}
	public override void Init(MoveController owner) {
		base.Init(owner);

		gameObject.layer = LayerMask.NameToLayer("projectile");
		if (GetComponent<Collider>() != null) {
			GetComponent<Collider>().isTrigger = true;
		}
	}
	public void On() {
		// The enabled check stops repeated On calls from adding another Rigidbody while the
		// collider is already on.
		if (GetComponent<Collider>().enabled == true) {
			return;
		}

		GetComponent<Collider>().enabled = true;
		Rigidbody r = gameObject.AddComponent<Rigidbody>();
		if (r != null) {
			r.mass = 1;
			r.isKinematic = true;
			r.interpolation = RigidbodyInterpolation.None;
		}
	}
	public void Off() {
		if (GetComponent<Collider>().enabled == false) {
			return;
		}

		GetComponent<Collider>().enabled = false;
	}

}

} // namespace Ire
