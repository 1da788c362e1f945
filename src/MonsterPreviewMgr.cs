/*
 * Previews monster models in a small viewer: Start loads the system data and spawns a dummy
 * through MonsterDummySpawner, and Update maps keys to rotating the model, respawning it, stepping
 * and playing its animations, and scroll to moving the camera.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
public class MonsterPreviewMgr : MonoBehaviour
{
    public GameObject systemDataPrefabAll;

    public MonsterDummySpawner spawner;

    Transform tr;
    Transform cam;
    float angle;

    public void Start()
    {
        cam = Camera.main.transform;

        // If system data fails to load, nothing is spawned and tr stays unset.
        if( false == SystemDataMgr.Instance.Initialize( systemDataPrefabAll ) ) return;

        GameObject go = spawner.Spawn();
        tr = go.transform;
        angle = 0f;
    }

    public void Respawn()
    {
        spawner.Despawn();
        spawner.Init();

        GameObject go = spawner.Spawn();
        tr = go.transform;

        Transform center = Util.FindRecursively(tr, "Center");
        // Lifts the camera to the height of the model's Center child so the new model stays
        // framed.
        cam.position = new Vector3(cam.position.x, center.position.y, cam.position.z);

        angle = 0f;
    }

    public void Update()
    {
        if( Input.GetKeyUp( KeyCode.Home ) )
        {
            Respawn();
        }

        if( Input.GetKey( KeyCode.LeftArrow ) )
        {
            // Holding an arrow key turns the model at 100 degrees per second, around the vertical
            // axis.
            angle += 100f * Time.deltaTime;
        }
        else if( Input.GetKey( KeyCode.RightArrow ) )
        {
            angle -= 100f * Time.deltaTime;
        }
        tr.localRotation = Quaternion.AngleAxis(angle, Vector3.up);

        if( Input.GetKeyUp( KeyCode.UpArrow ) )
        {
            spawner.NextAni();
        }

        if( Input.GetKeyUp( KeyCode.DownArrow ) )
        {
            spawner.PrevAni();
        }

        if( Input.GetKeyUp( KeyCode.Space ) )
        {
            spawner.PlayAni();
        }

        if(Input.mouseScrollDelta != Vector2.zero)
        {
            // The scroll delta is normalised, so each scroll event moves the camera exactly one
            // unit along z, whatever the wheel speed.
            Vector3 delta = Input.mouseScrollDelta.normalized;

            cam.position = new Vector3(cam.position.x,
                cam.position.y, 
                cam.position.z - delta.y);

        }
    }
}
}
