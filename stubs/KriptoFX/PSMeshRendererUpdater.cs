// Stand-in for PSMeshRendererUpdater (KriptoFX mesh effect script): would fit its particle effect to a mesh; it only keeps which mesh it was given.
using UnityEngine;

public class PSMeshRendererUpdater : MonoBehaviour
{
	public GameObject MeshObject;

	private GameObject updatedMesh;

	public void UpdateMeshEffect()
	{
		updatedMesh = MeshObject;
	}
}
