// Stand-in for iTween (tween plug-in): MoveTo moves a GameObject to a position over the engine's frames, then sends its "oncomplete" message.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
	}

	private Vector3 from;
	private Vector3 to;
	private float speed;
	private float duration;
	private float elapsed;
	private bool started;
	private string onComplete;

	// Reads "position", "speed" (units a second) or "time" (seconds, 1 when neither is given), "easetype" and "oncomplete".
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.to = (Vector3)args["position"];
		tween.speed = args.ContainsKey("speed") ? Convert.ToSingle(args["speed"]) : 0f;
		tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.onComplete = args.ContainsKey("oncomplete") ? (string)args["oncomplete"] : null;
	}

	// A shake ends where it began, and nothing is drawn: the object stays where it is.
	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
	}

	void Update()
	{
		if (!started)
		{
			started = true;
			from = transform.position;
			if (speed > 0f)
				duration = Vector3.Distance(from, to) / speed;
		}

		elapsed += Time.deltaTime;
		if (elapsed < duration)
		{
			transform.position = Vector3.Lerp(from, to, elapsed / duration);
			return;
		}

		transform.position = to;
		Destroy(this);
		if (!string.IsNullOrEmpty(onComplete))
			gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}
}
