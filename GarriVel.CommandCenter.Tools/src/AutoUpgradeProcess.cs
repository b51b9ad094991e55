/*
 * Runs one automatic update check. It asks the version service whether a newer build exists for
 * the configured app name, version and model. Only if the user then confirms in the update view
 * does it start the download service. Both services are dereferenced by execute, so they must be
 * set through their properties first. A missing view counts as a refusal.
 */
using GarriVel.CommandCenter.Tools.Properties;
using GarriVel.Tools;

namespace GarriVel.CommandCenter.Tools
{
    public class AutoUpgradeProcess
    {
        private IUpdateVersionService updateVersionService;
        private IDownloadService downloadService;

        public IUpdateView UpdateVersionView { get; set; }

        public string Model { get; set; }

        public string AppName { get; set; }

        public string Version { get; set; }

        public IUpdateVersionService UpdateVersionService {
            get { return updateVersionService; }
            set { updateVersionService = value; }
        }

        public IDownloadService DownloadService {
            get { return downloadService; }
            set { downloadService = value; }
        }

        public void execute()
        {
            // Returning here skips the prompt, so the user sees a dialog only when a newer version
            // exists.
            if (!ExistNewVersion)
            {
                return;
            }
            if (userAcceptsUpdate)
            {
                downloadService.start();
            }
        }

        private bool ExistNewVersion
        {
            get
            {
                return updateVersionService.hasNewVersion(AppName, Version, Model);
            }
        }

        private bool userAcceptsUpdate
        {
            get
            {
                return askUserIfAcceptUpdate();
            }
        }

        /// <summary>
        /// The dialog result must be exactly Yes; No, a closed dialog or a null view all return
        /// false.
        /// </summary>
        private bool askUserIfAcceptUpdate()
        {
            return UpdateVersionView != null && 
                UpdateVersionView.show(Resources.AutomaticUpdateTitle,
                    Resources.UpdateAvailable,
                    MsgBoxIcon.Question, 
                    MsgBoxButtons.YesNo) == MsgBoxResult.Yes;
        }
    }
}
