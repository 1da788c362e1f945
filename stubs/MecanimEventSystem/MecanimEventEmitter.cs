// Stand-in for MecanimEventEmitter (Mecanim Event System plug-in): names the animator controller whose events a character uses.
using UnityEngine;

public class MecanimEventEmitter : MonoBehaviour
{
	public Object animatorController;
}
