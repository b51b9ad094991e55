/*
 * Tests the whole update path. A local UpdateServiceServer serves a data file and an installer,
 * and the application's service URL setting is pointed at it. UpdateVersionService is then run
 * under different last-check dates and notification intervals. The offered installer is also
 * downloaded through HttpWebRequestDownload and its content compared.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GarriVel.CommandCenter;
using GarriVel.CommandCenter.helpers;
using GarriVel.CommandCenter.Tools;
using GarriVel.Stubs.UpdateService;
using Xunit;

namespace GarriVel.Tests.CommandCenter
{
    public class UpdateServiceTests
    {
        [Fact]
        public void UpdateCheckWhenDueOffersTheNewerVersionWhoseInstallerDownloads()
        {
            string dir = TestPaths.NewStubDir();
            string data = Path.Combine(dir, "updates.xml");
            File.WriteAllText(data, "<Updates>"
                + "<Update ApplicationName='CommandCenter' VersionNumber='2.1.0.0' SystemModel='All' Installer='CommandCenterSetup.exe'><ReleaseNote>Faster</ReleaseNote></Update>"
                + "<Update ApplicationName='CommandCenter' VersionNumber='3.0.0.0' SystemModel='M18x' Installer='Other.exe' />"
                + "</Updates>");
            File.WriteAllText(Path.Combine(dir, "CommandCenterSetup.exe"), "installer");
            // Each run gets its own unused loopback port.
            string prefix = "http://localhost:" + FreePort() + "/CommandCenterService/";

            using (new UpdateServiceServer(prefix, data))
            {
                PointSettingAt("CommandCenterService", prefix + "CommandCenterSrvc.asmx");
                GarriVel.CommandCenter.Properties.Resources.Culture = CultureInfo.GetCultureInfo("en-US");
                var timeFrame = new CommandCenterUpdateTimeFrame();
                timeFrame.SetNotificationDays(7);
                // The last check was 6 days ago against a 7-day interval, so no check is due and
                // nothing is offered, although the server has an update.
                timeFrame.SetLastCheckDate(DateTime.Now.AddDays(-6));
                var service = new UpdateVersionService();
                service.CheckForNewVersion("CommandCenter", "1.0.0.0", "M17x");
                Assert.False(service.UpdateAvailable);   // checked less than the chosen 7 days ago

                timeFrame.SetLastCheckDate(DateTime.Now.AddDays(-8));
                service = new UpdateVersionService();
                service.CheckForNewVersion("CommandCenter", "1.0.0.0", "M17x");
                Assert.True(service.UpdateAvailable);
                Assert.True((DateTime.Now - timeFrame.GetLastCheckDate()).TotalMinutes < 1);
                Assert.Equal("2.1.0.0", service.LatestVersionInfo.VersionNumber);
                Assert.Equal(new object[] { "Faster" }, service.LatestVersionInfo.ReleaseNotes);
                string installer = Path.Combine(dir, "downloaded.exe");
                Assert.True(new HttpWebRequestDownload(service.LatestVersionInfo.HttpVersionLocation, null).DownloadFile(installer));
                Assert.Equal("installer", File.ReadAllText(installer));

                service.CheckForNewVersion("CommandCenter", "2.1.0.0", "M17x");
                Assert.False(service.UpdateAvailable);

                timeFrame.SetNotificationDays(-1);   // automatic upgrade turned off
                // A last check at DateTime.MinValue would otherwise be long overdue, so only the
                // interval of -1 keeps the check from running.
                timeFrame.SetLastCheckDate(DateTime.MinValue);
                service = new UpdateVersionService();
                service.CheckForNewVersion("CommandCenter", "1.0.0.0", "M17x");
                Assert.False(service.UpdateAvailable);
            }
        }

        /// <summary>The application-scoped URL setting, as CommandCenter.exe.config sets it.</summary>
        private static void PointSettingAt(string name, string url)
        {
            // The Settings class is reached by reflection. The indexer changes the value in memory
            // for this process and leaves the config file alone.
            var settings = (ApplicationSettingsBase)typeof(UpdateVersionService).Assembly
                .GetType("GarriVel.CommandCenter.Properties.Settings").GetProperty("Default").GetValue(null);
            settings[name] = url;
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
