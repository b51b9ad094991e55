/*
 * Starts each listed application that is not already running, in list order, with an optional
 * pause after each launch. Entries take the form path or path/d:milliseconds. Launch failures are
 * swallowed so that the rest of the list still runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace GarriVel.CommandCenter.Tools.Classes {
    public class RequiredApplicationsLauncherApp : RequiredApplicationsLauncher {
        private readonly List<string> applications;

        public RequiredApplicationsLauncherApp(List<string> applicationsToLaunch) {
            applications = applicationsToLaunch;
        }

        public void LaunchApplications() {
            if (applications == null) return;
            applications.ForEach(launchIfNeeded);
        }

        private void launchIfNeeded(string app) {
            // For example, "C:\Tools\agent.exe /d:2000" splits into the path with a trailing space
            // and "2000", so the program sleeps 2000 ms after the launch. A second "/d:" makes
            // three parts, and then no delay is applied.
            string[] appAndDelay = app.Split(new[] {"/d:"}, StringSplitOptions.None);

            string appOnly = appAndDelay[0].Trim();

            if (isRunning(appOnly)) {
                return;
            }

            try {
                Process.Start(appOnly)?.Dispose();
                int delay;
                if (appAndDelay.Length == 2 && Int32.TryParse(appAndDelay[1], out delay)) {
                    Thread.Sleep(delay);
                }
            } catch {
                // suppress exception
            }
        }

        private bool isRunning(string app) {
            // Matches by file name without extension, so any process with that name counts,
            // wherever it was started from.
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(app)).Length > 0;
        }
    }
}
