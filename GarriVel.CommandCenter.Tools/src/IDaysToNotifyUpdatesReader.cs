/*
 * Reads the update notification interval in days and the last check date.
 */
using System;

namespace GarriVel.CommandCenter.Tools
{
    public interface IDaysToNotifyUpdatesReader
    {
        int GetNotificationDays();

        DateTime GetLastCheckDate();
    }
}
