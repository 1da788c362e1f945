/*
 * Single orb that is thrown along a ballistic arc, lands, waits, then accelerates toward its
 * target and reports to its parent Orbs group on arrival. Init sets the direction and then starts
 * the arc. State runs Set, Idle, Pull, Pick.
 */
using UnityEngine;
using BMNet;

namespace Ire {
public class Orb : MonoBehaviour {

	enum State {
		None,
        Set,
		Idle,
		Pull,
		Pick
	}
	State	state = State.None;
	
	private MoveController	targetController;
	private float	delayPickup = 1f;
	private float delaySet;
	private float speed;
	private float accel = 0.5f;
	private float 	minimumDistance = 1.5f;
	readonly string pick_sound = "Item_Get";
	Orbs parent_orbs;
	TrajectoryHelper trajectoryHelper;
	private Transform cachedTransform;
    public void Init ( Orbs orbs,  Vector3 forward, MoveController target, float delay ) 
    {
		targetController = target;
		parent_orbs = orbs;
		delayPickup = delay;
		cachedTransform = transform;
		// Forward must be set before Play, which derives the landing point and launch tilt from
		// it.
		cachedTransform.forward = forward;
        Play();
    }

    void Update()
    {
		switch (state)
        {
            case State.Set:
                delaySet -= Time.deltaTime;
                // Without a target the orb stays in Set with physics still active.
                if( delaySet <= 0f )
				{
					if (targetController != null) {
						if (GetComponent<Rigidbody>() != null) {
							GetComponent<Rigidbody>().isKinematic = true;
						}
						state = State.Idle;
					}
					delaySet = 0f;
				}
                break;
            case State.Idle:
                delayPickup -= Time.deltaTime;
				if( delayPickup <= 0f )
				{
					if (targetController != null) {
						// speed restarts at 0.1 and gains 0.5 per frame; e.g. after 10 frames it
						// is 5.1 units per second.
						speed = 0.1f;
						state = State.Pull;
					}
					delayPickup = 0f;
				}
				break;
			case State.Pull:
				Vector3 to_dir = targetController.CachedTransform.position;
				to_dir.y = to_dir.y + 0.5f;
				Vector3 diff = to_dir - cachedTransform.position;
				if (diff.sqrMagnitude > minimumDistance * minimumDistance) {
					Vector3 force = diff.normalized * speed * Time.deltaTime;
					cachedTransform.position = cachedTransform.position + force;
					speed += accel;
				} else {
					PickUp();
				}
				break;
			case State.Pick:
				break;
		}
    }

    // 오브 효과 실행
    void Play()
    {
        trajectoryHelper = gameObject.AddComponent<TrajectoryHelper>();
		if ( trajectoryHelper != null )
		{
			// Lands 2 to 4 units ahead on the ground, raised by 0.3. The rotation to 360 - 15
			// about X pitches the orb up 15 degrees for the launch.
			Vector3 groundPos = Util.GetGroundContact( cachedTransform.position + cachedTransform.forward * Random.Range (2f, 4f) );
			groundPos.y = groundPos.y + 0.3f;
			float angle = 15f;
			cachedTransform.rotation *=  Quaternion.Euler( new Vector3(360 - angle, 0, 0) );
			Vector3 velocity = trajectoryHelper.GetVelocityWithAngleAndTarget( cachedTransform, groundPos, angle );
			Rigidbody r = gameObject.AddComponent<Rigidbody>();
			if (r != null) {
				r.mass = 1;
				r.isKinematic = false;
				r.interpolation = RigidbodyInterpolation.None;
				GetComponent<Rigidbody>().velocity = velocity;
			}
			// delaySet is the computed flight time, so Set turns the body kinematic roughly when
			// the orb lands.
			delaySet = trajectoryHelper.TimeToReachTarget( velocity, angle, cachedTransform.position.y, groundPos.y );
		}
		state = State.Set;
	}

    // Player Pickup 처리
    void PickUp()
    {
        state = State.Pick;
		parent_orbs.OnPickup(this);
		AudioController.Play(pick_sound);
		Destroy (gameObject);
    }
}

} // namespace Ire
