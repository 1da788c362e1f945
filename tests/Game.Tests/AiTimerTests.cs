/*
 * Checks the AI's two timers by feeding their Update calls elapsed seconds: a plain timer that
 * ends and starts again after Reset, and a timer that is in time only inside a window.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using Xunit;

namespace Game.Tests
{
	// The AI's tasks (BM_Patrol, BM_MoveTo, BM_TakeBack, ...) time their moves with these timers.
	public class AiTimerTests
	{
		[Fact]
		public void TimerIsOverOnceItsTimeHasElapsedAndStartsAgainAfterReset()
		{
			var timer = new BehaviorTimer(1000);
			Assert.False(timer.Update(0.5f));
			Assert.True(timer.Update(0.6f));
			timer.Reset();
			Assert.False(timer.IsOver());
		}

		[Fact]
		public void BetweenTimerIsInTimeOnlyInsideItsWindowAndRejectsAReversedOne()
		{
			// The limits are compared with Update's summed seconds as milliseconds: 0.1 s is
			// before 200, 0.1 + 0.2 = 0.3 s is inside, and 0.7 s is past 500.
			var timer = new BehaviorBetweenTimer(200, 500);
			timer.Update(0.1f);
			Assert.False(timer.IsInTime());
			timer.Update(0.2f);
			Assert.True(timer.IsInTime());
			timer.Update(0.4f);
			Assert.False(timer.IsInTime());
			Assert.Throws<Exception>(() => new BehaviorBetweenTimer(500, 200));
		}
	}
}
