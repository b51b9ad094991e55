/*
 * Checks that ApplicationSettings keeps controller states in the current user's registry, and that
 * ModelSettings falls back to default values for an unknown model. xUnit builds a new instance for
 * every test and disposes it afterwards. Calling Dispose from the constructor therefore clears the
 * values both before and after each test.
 */
using System;
using GarriVel.GalraLix.Tools;
using Microsoft.Win32;
using Xunit;

namespace GarriVel.Tests.GalraLix
{
    [Collection("registry")]
    public class SettingsTests : IDisposable
    {
        public SettingsTests()
        {
            Dispose();
        }

        /// <summary>
        /// Values are removed, not keys: Mono writes a key back when a handle left open is
        /// finalized, and fails if its folder is gone.
        /// </summary>
        public void Dispose()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(ApplicationSettings.ProductKey))
            {
                // DeleteValue with false ignores values that are absent, so this also works on a
                // fresh key.
                foreach (var name in new[] { "Disabled", "GoDarkModeActive", "EnableAPIAccess", "IncludeFixedZonesInGoDark", "DimLigths" })
                    key.DeleteValue(name, false);
            }
        }

        [Fact]
        public void ControllerStatesAreKeptInTheRegistryAndReadBack()
        {
            // With no stored values, API access defaults to on and the other states to off or
            // None.
            Assert.False(ApplicationSettings.Disabled);
            Assert.False(ApplicationSettings.GoDarkModeActive);
            Assert.True(ApplicationSettings.EnableAPIAccess);
            Assert.Equal(DimLigths.None, ApplicationSettings.DimLigths);

            ApplicationSettings.Disabled = true;
            ApplicationSettings.GoDarkModeActive = true;
            ApplicationSettings.EnableAPIAccess = false;
            ApplicationSettings.IncludeFixedZonesInGoDark = true;
            ApplicationSettings.DimLigths = DimLigths.Both;

            using (var key = Registry.CurrentUser.OpenSubKey(ApplicationSettings.ProductKey))
                Assert.Equal(1, key.GetValue("Disabled"));
            Assert.True(ApplicationSettings.Disabled);
            Assert.True(ApplicationSettings.GoDarkModeActive);
            Assert.False(ApplicationSettings.EnableAPIAccess);
            Assert.True(ApplicationSettings.IncludeFixedZonesInGoDark);
            Assert.Equal(DimLigths.Both, ApplicationSettings.DimLigths);
        }

        [Fact]
        public void ModelSettingsFallBackToTheDefaultEntry()
        {
            var chassis = new ModelSettings("m17x");
            Assert.True(chassis.SupportGoDark);
            Assert.Equal(123, chassis.GoDarkShortcutKeyCode);
            Assert.True(chassis.MinimumBrightness < 100);

            // The same instance is reused: ReadModelDataFor replaces the m17x data, and an unknown
            // name gets no go-dark support, key code 0 and minimum brightness 100.
            chassis.ReadModelDataFor("Unknown");
            Assert.False(chassis.SupportGoDark);
            Assert.Equal(0, chassis.GoDarkShortcutKeyCode);
            Assert.Equal(100, chassis.MinimumBrightness);
        }
    }
}
