/*
 * Platform timer contract: InitTimer supplies the interval, tick handler and auto-reset flag
 * before StartTimer.
 */
using System;
namespace CalraNex
{
    public interface IAdvancedTimer
    {
        void InitTimer(int interval, EventHandler e, bool autoReset);

        void StartTimer();

        void StopTimer();

        bool IsTimerEnabled { get; }

        int Interval { get; set; }

    }
}
