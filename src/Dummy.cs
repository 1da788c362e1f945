/*
 * Base component for attachment points on a MoveController. Init records the owner, moves the
 * object to the dummy layer, hides its renderer, disables its collider and destroys its children.
 * BreakablePart and Projectile extend Init.
 */
using UnityEngine;

namespace Ire {
public class Dummy : MonoBehaviour {

	protected MoveController owner = null;
	
	public Dummy() {
	}
	public virtual void Init (MoveController controller) {
		owner = controller;

		gameObject.layer = LayerMask.NameToLayer("dummy");
		if (GetComponent<Renderer>() != null) {
			GetComponent<Renderer>().enabled = false;
		}
		if (GetComponent<Collider>() != null) {
			GetComponent<Collider>().enabled = false;
		}

		ClearChild();
	}
	// dummy 하위의 오브젝트 삭제
	public void ClearChild() {
		Transform t = transform;
		int child_count = t.childCount;
		// The child count is read once and children are fetched by index; destruction is deferred
		// to the end of the frame, so indices stay valid during the loop.
		for (int i=0; i<child_count; ++i) {
			DestroyObject( t.GetChild(i).gameObject);
		}
		t.DetachChildren();
	}
	
	public MoveController GetOwner() {
		return owner;
	}
}

} // namespace Ire
