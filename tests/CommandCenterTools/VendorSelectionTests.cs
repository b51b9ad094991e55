/*
 * Sets a BIOS vendor on the Machine and then checks which source the objects built by a new
 * ObjectFactory use. It covers the stealth-mode and keyboard readers, the battery-charging API and
 * the app-event notifier. Window messages posted to a hotkey driver are captured by the Machine
 * and compared as text.
 */
using GarriVel.CommandCenter.Tools;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.Tools.CCBiosSupport.COM;
using Microsoft.Win32;
using Xunit;

namespace GarriVel.Tests.CommandCenterTools
{
    /// <summary>
    /// Each BIOS vendor reads from its own source: American Megatrends from the registry, Quanta
    /// from the hotkey driver's MDDL.dll through the MadDog COM server, any other from the BIOS
    /// support COM server (006). Only the chosen source is set, so a wrong choice reads 0.
    /// </summary>
    [Collection("native state")]
    public class VendorSelectionTests
    {
        [Theory]
        [InlineData("American Megatrends Inc.")]
        [InlineData("Quanta")]
        [InlineData("Insyde Corp.")]
        public void StealthModeIsReadFromTheVendorsSource(string vendor)
        {
            using (var machine = new Machine())
            {
                machine.BiosVendor(vendor);
                // Both driver values are cleared first, so only the vendor's own source holds a 1.
                machine.Driver(0, 0);
                if (vendor.StartsWith("American"))
                    machine.Set(Registry.LocalMachine, @"System\PowerStatus", "StealthMode", 1);
                else if (vendor == "Quanta")
                    machine.Driver(0, 1);
                else
                    new BiosSupportAPIClass().SetStealthModeState(true);

                // A new factory is made for the call, so the reader is chosen from the vendor set
                // just above.
                Assert.Equal(1, new ObjectFactory().CreateStealthModeReader().GetStealthMode());
            }
        }

        [Theory]
        [InlineData("American Megatrends Inc.")]
        [InlineData("Quanta")]
        [InlineData("Insyde Corp.")]
        public void IlluminatedKeyboardIsReadFromTheVendorsSource(string vendor)
        {
            using (var machine = new Machine())
            {
                machine.BiosVendor(vendor);
                machine.Driver(0, 0);
                // The BIOS keyboard value starts at 0 for every vendor and is raised to 1 only in
                // the last branch, so other vendors cannot pass by reading it.
                System.Environment.SetEnvironmentVariable("CCBIOS_KEYBOARD", "0");
                if (vendor.StartsWith("American"))
                    machine.Set(Registry.LocalMachine, @"Software\Cyberel", "GalraLixKeyboard", 1);
                else if (vendor == "Quanta")
                    machine.Driver(1, 0);
                else
                    System.Environment.SetEnvironmentVariable("CCBIOS_KEYBOARD", "1");

                Assert.Equal(1, new ObjectFactory().CreateGalraLixKeyBoardReader().GetKeyBoardValue());
            }
        }

        [Fact]
        public void BatteryChargingDisableGoesToTheBiosOnlyOnOtherVendors()
        {
            using (var machine = new Machine())
            {
                machine.BiosVendor("Insyde Corp.");
                BatteryChargingDisableAPI api = new ObjectFactory().CreateBatteryChargingDisableAPI();
                Assert.True(api.SetBatteryChargingDisable(true));
                // The BIOS support COM server reads back the value just written, which shows the
                // write went to the BIOS.
                Assert.True(new BiosSupportAPIClass().GetBatteryChargingDisable());

                machine.BiosVendor("Quanta");
                // After the switch to Quanta, a new API reports false although the BIOS still
                // holds true, so that vendor does not read the BIOS value.
                Assert.False(new ObjectFactory().CreateBatteryChargingDisableAPI().IsBatteryChargingDisabled);
            }
        }

        [Theory]
        [InlineData("American Megatrends Inc.", "HCONTROLUSER")]
        [InlineData("Quanta", "LaunchManager")]
        public void AppOpenedAndClosedArePostedToTheHotkeyDriver(string vendor, string driverWindow)
        {
            using (var machine = new Machine())
            {
                machine.BiosVendor(vendor);
                AppEventsNotifier notifier = new ObjectFactory().CreateAppEventsNotifier();
                Assert.True(notifier.SendAppOpenedMessage("Command Center"));
                // Each message is recorded as window, message, wParam and lParam, with the opened
                // notice first; 66862 is 1326 plus 65536, so the opened notice has 1 in the high
                // word and the closed one has 0.
                Assert.True(notifier.SendAppClosedMessage("Command Center"));
                // WM_COMMAND with 1326 in the low word and opened (1) or closed (0) in the high word.
                Assert.Equal(new[] { driverWindow + " 273 66862 0", driverWindow + " 273 1326 0" }, machine.PostedMessages());
            }
        }

        [Fact]
        public void AppOpenedGoesToTheBiosOnOtherVendors()
        {
            using (var machine = new Machine())
            {
                machine.BiosVendor("Insyde Corp.");
                Assert.True(new ObjectFactory().CreateAppEventsNotifier().SendAppOpenedMessage("Command Center"));
                // The notice is still reported as sent, yet no window message is posted.
                Assert.Empty(machine.PostedMessages());
            }
        }
    }
}
