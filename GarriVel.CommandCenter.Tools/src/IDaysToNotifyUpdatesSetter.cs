/*
 * Stores the update notification interval in days and the last check date.
 */
using System;

namespace GarriVel.CommandCenter.Tools
{
    public interface IDaysToNotifyUpdatesSetter
    {
        void SetNotificationDays(int days);

        void SetLastCheckDate(DateTime dateTime);
    }
}
