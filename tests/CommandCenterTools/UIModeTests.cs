/*
 * Checks how the UI mode is chosen and when start-up is refused, using a UIMode value under HKLM,
 * the KERNEL32_WINVER environment variable and the thread's UI culture. Both tests restore the
 * culture and clear what they set in finally blocks. Those values are shared by every test that
 * runs on the thread afterwards.
 */
using System.Globalization;
using System.Threading;
using GarriVel.CommandCenter.Tools;
using GarriVel.CommandCenter.Tools.Classes;
using Microsoft.Win32;
using Xunit;

namespace GarriVel.Tests.CommandCenterTools
{
    [Collection("native state")]
    public class UIModeTests
    {
        [Theory]
        [InlineData("full", "el-GR", UIMode.Full)]
        [InlineData("LITE", "en-US", UIMode.Lite)]
        [InlineData("auto", "pt-BR", UIMode.Full)]
        [InlineData(null, "el-GR", UIMode.Lite)]
        public void ModeIsTheRegistryChoiceOrFollowsTheUILanguage(string setting, string culture, UIMode expected)
        {
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            using (var machine = new Machine())
            {
                // A null setting means the value is removed, so the mode has to come from the
                // culture alone.
                if (setting != null)
                    machine.Set(Registry.LocalMachine, @"Software\Cyberel\Command Center", "UIMode", setting);
                else
                    machine.Clear(Registry.LocalMachine, @"Software\Cyberel\Command Center", "UIMode");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                try
                {
                    // The full, LITE and auto cases show the setting is read without regard to
                    // case; auto and a missing value defer to the culture, which gives Full for
                    // pt-BR and Lite for el-GR.
                    var provider = new UIModeProviderClass
                    {
                        RegistryService = GarriVel.Tools.Classes.ObjectFactory.NewRegistryService(false, Registry.LocalMachine, "Software", "Cyberel\\Command Center")
                    };
                    Assert.Equal(expected, provider.Mode);
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = previous;
                    machine.Clear(Registry.LocalMachine, @"Software\Cyberel\Command Center", "UIMode");
                }
            }
        }

        [Theory]
        [InlineData("6.1", "en-US", false)]
        [InlineData("5.1", "en-US", true)]
        [InlineData("6.0", "el-GR", true)]
        public void StartUpIsRefusedOnAnUnsupportedWindowsOrLanguage(string windows, string culture, bool cannotStart)
        {
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            // The first case may start; the second changes the version, and the third changes both
            // the version and the culture, and each of these is refused.
            System.Environment.SetEnvironmentVariable("KERNEL32_WINVER", windows);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                Assert.Equal(cannotStart, StartUpChecker.CannotStart());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
                System.Environment.SetEnvironmentVariable("KERNEL32_WINVER", null);
            }
        }
    }
}
