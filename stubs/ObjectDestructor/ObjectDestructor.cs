// Stand-in for ObjectDestructor (effect helper script): destroys its GameObject once its timeout has run out.
using UnityEngine;

public class ObjectDestructor : MonoBehaviour
{
	private float timeout = -1f;

	public void SetTimeout(float seconds)
	{
		timeout = seconds;
	}

	void Update()
	{
		if (timeout < 0f)
			return;

		timeout -= Time.deltaTime;
		if (timeout <= 0f)
		{
			timeout = -1f;
			Destroy(gameObject);
		}
	}
}
