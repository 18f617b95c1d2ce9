/*
 * Restarts a running timer's countdown by giving Interval its own value, which System.Timers.Timer
 * treats as a reset.
 */
using System;
using System.Timers;

namespace NomNom.Extensions;

public static class TimerExtension
{
    public static void Reset(this Timer self)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        self.Interval = self.Interval;
    }
}
