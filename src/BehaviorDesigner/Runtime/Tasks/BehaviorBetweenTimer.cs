/*
 * The duration is startMS plus endMS, so IsInTime, which tests remaining time against the range,
 * is true exactly while elapsed time lies between startMS and endMS, for example between 100 and
 * 300.
 */
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
public class BehaviorBetweenTimer : BehaviorTimer {

    private int startMS;
    private int endMS;

    public BehaviorBetweenTimer(int _startMS, int _endMS) : base(_startMS + _endMS)
    {
        if (_startMS > _endMS)
        {
            throw new Exception("end value must bigger than start");
        }

        startMS = _startMS;
        endMS = _endMS;
    }

    public bool IsInTime()
    {
        return CheckTime() >= startMS && CheckTime() <= endMS ? true : false;
    }


}
}
