/*
 * Spawns a preview dummy once system data loads, then lets the keyboard drive it: Home respawns
 * it, the left and right arrows turn it, up and down step through animations, and Space plays the
 * current one.
 */
using UnityEngine;

namespace Ire
{
public class PlayerPreviewMgr : MonoBehaviour {

	public GameObject systemDataPrefabAll;

	public PreviewDummySpawner spawner;

	private Transform tr;
	/// <summary>
	/// Yaw in degrees around the vertical axis. It is reset to 0 on each spawn and changes by 100
	/// degrees per second while an arrow is held.
	/// </summary>
	private float angle;

	public void Start () {

		if(SystemDataMgr.Instance.Initialize(systemDataPrefabAll)==false)
		{
			return;
		}
		GameObject go = spawner.Spawn();

		tr = go.transform;
		angle = 0.0f;
	}

	public void Respawn()
	{
		spawner.Despawn();
		GameObject go = spawner.Spawn();
		
		tr = go.transform;
		angle = 0.0f;
	}

	// Update is called once per frame
	public void Update () {
		if(Input.GetKeyUp(KeyCode.Home))
			Respawn();

		if(Input.GetKey(KeyCode.LeftArrow))
		{
			angle += 100.0f*Time.deltaTime;
		}
		else if(Input.GetKey(KeyCode.RightArrow))
		{
			angle -= 100.0f*Time.deltaTime;
		}
		tr.localRotation = Quaternion.AngleAxis(angle, Vector3.up);

		if(Input.GetKeyUp(KeyCode.UpArrow))
		{
			spawner.NextAni ();
		}

		if(Input.GetKeyUp(KeyCode.DownArrow))
		{
			spawner.PrevAni ();
		}

		if(Input.GetKeyUp(KeyCode.Space))
		{
			spawner.PlayAni();
		}
		
		
	}

}
}
