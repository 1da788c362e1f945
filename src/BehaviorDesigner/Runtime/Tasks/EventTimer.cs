/*
 * One-shot millisecond timer: Update accumulates elapsed time and, when enabled and the remaining
 * time reaches zero, disables itself and calls onEvent once, ignoring its return value. A negative
 * duration starts it disabled, and AddNew or Reset re-arm it.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
public class EventTimer {
    private double MilliSeconds;
    private double elapse;
    private Func<int> onEvent;
    bool enable = true;

    public EventTimer(float timeMilliSecond, Func<int> method)
    {
        onEvent = method;
        MilliSeconds = timeMilliSecond;

        if (timeMilliSecond < 0)
        {
            enable = false;
        }
        else
        {
            enable = true;
        }
    }
	
    public void AddNew(float timeMilliSecond)
    {        
        MilliSeconds = timeMilliSecond;
        elapse = 0;
        enable = true;
    }

    public void Update(float deltaTime)
    {
        elapse += deltaTime * 1000;

        // Disabling before the callback means it fires only once per arming, even if Update keeps
        // running.
        if (enable && CheckTime() <= 0)
        {
            enable = false;

            if (onEvent != null)
                onEvent();
        }
    }

    public double CheckTime()
    {
        return MilliSeconds - elapse;
    }

    public void Reset()
    {
        enable = true;
        elapse = 0;
    }

    public void Disable()
    {
        enable = false;
    }
}
}
