// Stand-in for MecanimEventData (Mecanim Event System plug-in): the event data a character prefab carries, one entry per animator state.
using UnityEngine;

public class MecanimEventData : MonoBehaviour
{
	public MecanimEventDataEntry[] data;
}
