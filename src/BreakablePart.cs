/*
 * Turns a dummy child of a MoveController into a pickable body-part target. Init attaches a
 * disabled Picker, On enables it with a kinematic Rigidbody and marker and reports it to the game
 * manager, and Off reverses that. Broken detaches the part for good unless neverBreak is set. With
 * part set to None, Init skips the Picker setup and On and Off return early.
 */
using BMNet;
using UnityEngine;

namespace Ire {
public class BreakablePart : Dummy {

	public BodyParts part = BodyParts.None;
    public bool neverBreak = false;
	private Picker picker = null;
	private bool isOn = false;

    public BreakablePart() {
    }
    public bool IsOn {
        get { return isOn; }
    }
	public override void Init(MoveController owner) {
		base.Init(owner);
		// Without a part no Picker is created, so On and Off stay no-ops for this object.
		if (part == BodyParts.None) {
			return;
		}

		if (picker == null) {
			picker = gameObject.AddComponent<Picker>();
			picker.AddHitBinding(this, "OnPicked");
			picker.enabled = false;
		}
		isOn = false;
	}
	public void On(bool show_picker=true) {
		if (part == BodyParts.None) {
			return;
		}
		if (picker == null) {
			return;
		}
		if (isOn == true) {
			return;
		}
		// With show_picker false the part is only flagged on, with no picker, Rigidbody or layer
		// change, yet the game manager is still notified.
		if (show_picker == true) {
			picker.enabled = true;
			Rigidbody r = gameObject.AddComponent<Rigidbody>();
			if (r != null) {
				r.mass = 1;
				r.isKinematic = true;
				r.interpolation = RigidbodyInterpolation.None;
			}
			Vector3 offset = transform.position;
			offset.y += 0.5f;
			picker.SetMark(offset, Quaternion.identity);
			gameObject.layer = LayerMask.NameToLayer("trigger");
		}
		isOn = true;

		GameMgr gm = Util.GetGameManager();
		if (gm != null) {
			gm.OnShowBreakablePart(owner, picker);
		}
	}
	public void Off() {
		if (part == BodyParts.None) {
			return;
		}
		if (picker == null) {
			return;
		}
		if (isOn == false) {
			return;
		}

		// Removes the Rigidbody that On adds each time it shows the picker.
		Destroy(GetComponent<Rigidbody>());
		picker.RemoveMark();
		picker.enabled = false;
		isOn = false;
		gameObject.layer = LayerMask.NameToLayer("dummy");

	}
	/// <summary>
	/// Notifies the owner first, even for neverBreak parts, which keep their picker and on state.
	/// Otherwise the picker is ended and part reset to None, so later On calls return early.
	/// </summary>
	public void Broken() {
		if (owner != null) {
			owner.OnPart_Release(this);
		}

        if (neverBreak == true) {
            return;
        }

        if (picker != null) {
			picker.End();
			picker = null;
		}
		isOn = false;
		part = BodyParts.None;
		gameObject.layer = LayerMask.NameToLayer("dummy");

	}
	/// <summary>
	/// Bound in Init as the Picker's hit callback; asks the local player to attack this part of the
	/// owner.
	/// </summary>
	public void OnPicked() {
		if (owner != null) {
			GameMgr gm = Util.GetGameManager();
			if (gm != null) {
				gm.LocalPlayer.TryPartAttack(owner, this);
			}
		}
	}

}

} // namespace Ire
