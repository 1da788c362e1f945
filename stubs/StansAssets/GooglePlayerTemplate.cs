// Stand-in for GooglePlayerTemplate (Stan's Assets Android Native): a Google Play player's id and name.
public class GooglePlayerTemplate
{
	public string playerId;
	public string name;
}
