/*
 * Millisecond countdown: Update adds deltaTime seconds as milliseconds to elapse and reports
 * whether MilliSeconds minus elapse has reached zero.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
public class BehaviorTimer
{
    public double MilliSeconds;
    public double elapse;

    public BehaviorTimer(float timeMilliSecond)
    {        
        MilliSeconds = timeMilliSecond;
    }

	
    public bool Update(float deltaTime)
    {
        elapse += deltaTime * 1000;

        return IsOver();
    }

    public virtual double CheckTime()
    {
        return MilliSeconds - elapse;
    }

    public virtual double OverTime()
    {
        // Gives a positive overshoot once over, so 500 total and 650 elapsed gives 150; before
        // that it returns minus the remaining time.
        return IsOver() ? Mathf.Abs((int) CheckTime()) : CheckTime() * -1;
    }

    public bool IsOver()
    {
        return CheckTime() <= 0;
    }

    public void Reset()
    {
        elapse = 0;
    }
}
}
