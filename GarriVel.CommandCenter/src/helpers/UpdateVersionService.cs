/*
 * Asks the update web service whether a newer build exists for this application, version, model,
 * platform and culture, and keeps the answer in LatestVersionInfo. The constructor reads the
 * notification interval and decides once whether the periodic check is due. CheckForNewVersion
 * obeys that decision and records the last-check date, while hasNewVersion queries at once and
 * leaves the date alone. A null answer or any failure leaves LatestVersionInfo null, and that is
 * what UpdateAvailable tests.
 */
using System;
using System.Windows;
using GarriVel.CommandCenter;
using GarriVel.CommandCenter.AutomaticUpdateService;
using GarriVel.CommandCenter.Tools;
using GarriVel.Tools;
using Microsoft.Win32;

namespace GarriVel.CommandCenter.helpers
{
    public class UpdateVersionService : IUpdateVersionService
    {
    
        private int Days;
        private  bool OnTimeForUpdateChecking;
        /// <summary>
        /// Either this flag or the Testing setting keeps hasNewVersion on the proxy's default local
        /// URL.
        /// </summary>
        protected bool testingMode = false;

        private bool isInTestingMode
        {
            get
            {
                return Properties.Settings.Default.Testing || testingMode;
            }
        }

        public UpdateVersionService()
        {
            IDaysToNotifyUpdatesReader daysReader = new CommandCenterUpdateTimeFrame();
            Days = daysReader.GetNotificationDays();
            UpdateNotificationUpdates();
        }

        public AutomaticUpdateService.LatestVersionData LatestVersionInfo;
        public bool UpdateAvailable
        {
            get { return LatestVersionInfo != null; }
        }

    
        /// <summary>
        /// The automatic check is due once the days chosen in the upgrade options have passed
        /// since the last one; -1 days turns it off.
        /// </summary>
        private void UpdateNotificationUpdates()
        {
            IDaysToNotifyUpdatesReader timeFrame = new CommandCenterUpdateTimeFrame();
            // Example: with Days at 7, a last check 8.5 days ago makes the check due and one 3
            // days ago does not; any negative Days turns it off.
            OnTimeForUpdateChecking = Days >= 0 && (DateTime.Now - timeFrame.GetLastCheckDate()).TotalDays >= Days;
        }

        public void CheckForNewVersion( string ApplicationName, string version, string Model)
        {
            // Skipping leaves LatestVersionInfo unchanged, which is null on a fresh instance, so
            // UpdateAvailable stays false.
            if (!OnTimeForUpdateChecking) return;
            try
            {
                bool IsInTesting = Properties.Settings.Default.Testing;
                VersionPlatformData currentVersion = new VersionPlatformData();
                currentVersion.ApplicationName = ApplicationName;
                currentVersion.VersionNumber = version;
                currentVersion.SystemModel = Model;
                currentVersion.Platform = SystemInfo.Platform.ToString();
                currentVersion.Culture = Properties.Resources.Culture.ToString();
                
                CommandCenterService serviceWeb = new CommandCenterService();
                // The proxy starts at the local URL from settings; only outside testing is it
                // switched to the CommandCenterService setting.
                if (!IsInTesting)
                {
                    serviceWeb.Url = Properties.Settings.Default.CommandCenterService;
                }
                LatestVersionInfo = serviceWeb.IsThereAnyUpdatebyPlatform(currentVersion);
                // Reached only after a successful call, so a failed request does not put off the
                // next check.
                new CommandCenterUpdateTimeFrame().SetLastCheckDate(DateTime.Now);
    
            }
            catch (Exception ex)            
            {
                LatestVersionInfo = null;            
            }
        }

        public object LatestVersionInfoData
        {
            get
            {
                return LatestVersionInfo;
            }
        }
        public bool hasNewVersion(string name, string version, string Model)
        {
            try
            {
                VersionPlatformData currentVersion = new VersionPlatformData();
                currentVersion.ApplicationName = name;
                currentVersion.VersionNumber = version;
                currentVersion.SystemModel = Model;
                currentVersion.Platform = GetPlatform(Model);
                currentVersion.Culture = Properties.Resources.Culture.ToString();
                
                // An empty URL makes CreateUpgradeWebService keep the proxy's default local
                // address.
                string serviceUrl = !isInTestingMode ? GarriVel.CommandCenter.Properties.Settings.Default.CommandCenterService : "";                
                CommandCenterService serviceWeb = CreateUpgradeWebService(serviceUrl);
                
                 if (serviceWeb != null)
                {
                    LatestVersionInfo = serviceWeb.IsThereAnyUpdatebyPlatform(currentVersion);
                }
            }
            catch
            {
                LatestVersionInfo = null;
            }
            return LatestVersionInfo != null;
        }

        private CommandCenterService CreateUpgradeWebService(string serviceUrl)
        {
            CommandCenterService objwebService = new CommandCenterService();
            if (serviceUrl != string.Empty)
            {
                objwebService.Url = serviceUrl;
            }

            return objwebService;
        }
   

        /// <summary>
        /// The match ignores case, so a model such as "XPred2" maps to Desktop and anything else to
        /// Mobile; a null Model throws, which hasNewVersion catches and reports as no update.
        /// </summary>
        private static string GetPlatform(string Model)
        {
            return !Model.ToLower().Contains("pred") ? "Mobile" : "Desktop";
           
        }
    }
}
