/*
 * Orb group whose pickups each pass the per-orb share of the total amount to the target's
 * OnHPOrbPickup.
 */
using UnityEngine;
using BMNet;

namespace Ire {
public class HPOrbs : Orbs {
	public HPOrbs() {
	}
    public override void	OnPickup (Orb orb) {
		base.OnPickup (orb);

		if (targetController != null) {
			targetController.OnHPOrbPickup(amount_per_orb);
		}
	}
}

} // namespace Ire
