/*
 * Moves the object back and forth along a horizontal line with iTween at constant speed, chaining
 * each leg from the previous leg's completion callback. The axis is the object's right vector
 * turned by the main camera's yaw.
 */
using UnityEngine;
using System.Collections;

namespace Ire {

public class Cloudy : MonoBehaviour {
	
	public float		speed = 0.1f;
	public float		distance = 5;
	private Transform	cachedTransform;
	private Vector3		direction = Vector3.zero;
	
	private void Start() {
		Quaternion quat = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0);
		
		cachedTransform = transform;
		direction = quat * cachedTransform.right;
		
		// The first leg covers half the distance so the motion is centred on the start point;
		// every later leg covers the full distance in the reversed direction.
		MoveTo(distance / 2f);
	}
	private void MoveTo(float distance) {
		direction = -direction;
		Vector3 pos = cachedTransform.position + direction * distance;
		
		Hashtable param = new Hashtable();
		param.Add( "position", pos);
		param.Add( "speed", speed);
		param.Add( "easetype", iTween.EaseType.linear);
		param.Add( "oncomplete", "OnArrive");
		iTween.MoveTo( gameObject, param);
	}
	private void OnArrive() {
		MoveTo(distance);
	}
}

} // namespace Ire
