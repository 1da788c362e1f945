// Stand-in for MecanimEvent (Mecanim Event System plug-in): a function sent to the character at a normalized time of an animator state, with its parameter.
[System.Serializable]
public class MecanimEvent
{
	public string functionName;
	public float normalizedTime;
	public string stringParam;
}
