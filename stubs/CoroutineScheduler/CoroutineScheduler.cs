// Stand-in for CoroutineScheduler (community coroutine helper): runs coroutines outside any MonoBehaviour, one step each time its owner updates it.
using System.Collections;
using System.Collections.Generic;

public class CoroutineScheduler
{
	// One running coroutine and what it waits for: nothing, a frame number, a time, or another coroutine.
	private class Fiber
	{
		public IEnumerator routine;
		public int waitForFrame = -1;
		public float waitForTime = -1f;
		public Fiber waitForFiber;
		public bool finished;
	}

	private readonly List<Fiber> fibers = new List<Fiber>();

	// The coroutine takes its first step at the next update.
	public void StartCoroutine(IEnumerator routine)
	{
		if (routine != null)
			fibers.Add(new Fiber { routine = routine });
	}

	// Steps every coroutine that is not waiting. A coroutine may yield an int (wait that many more updates),
	// a float (wait that many seconds), another IEnumerator (run it first) or anything else (go on next update).
	public void UpdateAllCoroutines(int frame, float time)
	{
		var current = new List<Fiber>(fibers);
		foreach (Fiber fiber in current)
		{
			if (fiber.finished)
				continue;
			if (fiber.waitForFrame >= 0 && frame < fiber.waitForFrame)
				continue;
			if (fiber.waitForTime >= 0f && time < fiber.waitForTime)
				continue;
			if (fiber.waitForFiber != null && !fiber.waitForFiber.finished)
				continue;

			fiber.waitForFrame = -1;
			fiber.waitForTime = -1f;
			fiber.waitForFiber = null;

			if (!fiber.routine.MoveNext())
			{
				fiber.finished = true;
				fibers.Remove(fiber);
				continue;
			}

			object yielded = fiber.routine.Current;
			if (yielded is int)
			{
				fiber.waitForFrame = frame + 1 + (int)yielded;
			}
			else if (yielded is float)
			{
				fiber.waitForTime = time + (float)yielded;
			}
			else if (yielded is IEnumerator)
			{
				var nested = new Fiber { routine = (IEnumerator)yielded };
				fibers.Add(nested);
				fiber.waitForFiber = nested;
			}
		}
	}
}
