// Stand-in for MecanimEventDataEntry (Mecanim Event System plug-in): which animator controller, layer and state one set of events belongs to, and the events.
[System.Serializable]
public class MecanimEventDataEntry
{
	public UnityEngine.Object animatorController;
	public int layer;
	public int stateNameHash;
	public MecanimEvent[] events = new MecanimEvent[0];
}
