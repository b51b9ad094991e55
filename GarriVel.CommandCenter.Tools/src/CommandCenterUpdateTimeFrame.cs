/*
 * Stores and reads two update-notification settings under the current user's Command Center
 * registry key: the number of days between notices and the last check time. The reads never throw
 * and fall back to 31 days and DateTime.MinValue. The writes use a writable registry service and
 * let failures propagate.
 */
using System;
using GarriVel.Tools.Classes;
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools
{
    public class CommandCenterUpdateTimeFrame : IDaysToNotifyUpdatesReader, IDaysToNotifyUpdatesSetter
    {
        private const int DefaultDaysToNotify = 31;
        private const string RootPath = @"Software";
        private const string CustomPath = @"Cyberel\Command Center";
        private const string DaysToNotifyKey = "DaysToNotifyUpdate";
        private const string LastCheckDateKey = "LastCheckDate";
        private readonly RegistryKey _currentUser = Registry.CurrentUser;

        public CommandCenterUpdateTimeFrame() { }

        public int GetNotificationDays()
        {
            try
            {
                object days = ObjectFactory.NewRegistryService(false, Registry.CurrentUser, RootPath, CustomPath).GetRegistryValue(DaysToNotifyKey);
                // Only a boxed int is accepted. A value stored as a string fails the cast and also
                // gives the default of 31.
                return days != null ? (int)days : DefaultDaysToNotify;
            }
            catch
            {
                return DefaultDaysToNotify;
            }
        }

        public DateTime GetLastCheckDate()
        {
             try
            {
                object lastDate = ObjectFactory.NewRegistryService(false, Registry.CurrentUser, RootPath, CustomPath).GetRegistryValue(LastCheckDateKey);
                // Convert.ToDateTime accepts a stored DateTime or a string parsed with the current
                // culture. Data it cannot convert reads as MinValue.
                return lastDate != null ? Convert.ToDateTime(lastDate) : DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        public void SetNotificationDays(int days)
        {
            // Each write opens its own writable service. Unlike the getters, exceptions here reach
            // the caller.
            RegistryServiceClass registryService = new RegistryServiceClass(true, _currentUser, RootPath, CustomPath);
            registryService.SetRegistryValue(DaysToNotifyKey, days);
        }

        public void SetLastCheckDate(DateTime dateTime)
        {
            RegistryServiceClass registryService = new RegistryServiceClass(true, _currentUser, RootPath, CustomPath);
            registryService.SetRegistryValue(LastCheckDateKey, dateTime);
        }
    }
}
