// Stand-in for Daikon Forge's dfFollowObject (GUI plug-in): keeps the control on its GameObject centred over where a world object appears on the screen, seen through a camera.
using UnityEngine;

public class dfFollowObject : MonoBehaviour
{
	public Camera mainCamera;
	public GameObject attach;
	public Vector3 offset;

	void LateUpdate()
	{
		Force();
	}

	// Moves the control now rather than at the end of the frame.
	public void Force()
	{
		dfControl control = GetComponent<dfControl>();
		if (control == null || attach == null || mainCamera == null)
			return;
		Vector2 screen = WorldToGui(attach.transform.position + offset);
		control.RelativePosition = new Vector3(screen.x - control.Width * 0.5f, screen.y - control.Height * 0.5f, control.RelativePosition.z);
	}

	// A perspective projection through the camera, in GUI coordinates (y growing downwards).
	Vector2 WorldToGui(Vector3 world)
	{
		Vector3 view = mainCamera.transform.InverseTransformPoint(world);
		float depth = Mathf.Max(view.z, 0.0001f);
		float focal = Screen.height * 0.5f / (float)System.Math.Tan(mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		return new Vector2(Screen.width * 0.5f + view.x * focal / depth, Screen.height * 0.5f - view.y * focal / depth);
	}
}
