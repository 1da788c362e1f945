// Stand-in for UnityEngine.Camera (Unity engine): keeps its settings; Camera.main finds the enabled camera tagged "MainCamera".
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
				}
				return null;
			}
		}
	}
}
