// Stand-in for MeleeWeaponTrail (weapon trail effect): draws no trail here; it keeps its material and whether it emits.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public bool Emit = false;

	private Material material;

	public void SetMaterial(Material trailMaterial)
	{
		material = trailMaterial;
	}

	public void Reset()
	{
		Emit = false;
	}
}
