using System;
using System.Linq;
using GarriVel.ZenroRo.Domain;
using GarriVel.ZenroRo.Domain.impl;
using Microsoft.Win32;
using Xunit;

namespace GarriVel.Tests.ZenroRo
{
    /// <summary>
    /// xunit runs the tests of one collection one after another, so tests that change shared
    /// registry keys, files and environment variables never overlap.
    /// </summary>
    [Collection("native state")]
    public class PowerPlanManagerTests : ZenroRoState
    {
        [Fact]
        public void PlansAreListedCreatedRenamedActivatedAndDeleted()
        {
            var manager = ClassFactory.newPowerPlanManager();
            // The starting state is three plans with Balanced active, and the later counts build
            // on it.
            Assert.Equal(3, manager.Plans.Count);
            Assert.Equal(Personality.Balanced.Id, manager.ActivePlan.Id);

            var created = manager.create(Personality.PowerSaver, "Travel");
            Assert.Same(Personality.PowerSaver, created.Personality);
            Assert.Contains(created, manager.AdditionalPlans);
            created.Name = "Long trip";
            manager.activate(created);

            // A second manager reads back what the first stored: 3 default plans + 1 created = 4,
            // and the new name on the active plan shows that both the rename and the activation
            // were kept.
            var again = ClassFactory.newPowerPlanManager();
            Assert.Equal(4, again.Plans.Count);
            Assert.Equal("Long trip", again.ActivePlan.Name);
            Assert.False(again.ActivePlan.Disposable);

            // Balanced is activated first, so the plan being deleted is no longer the active one;
            // after the deletion a fresh manager is back to 3 plans.
            again.activate(plan(again, Personality.Balanced.Id));
            again.delete(plan(again, created.Id));
            Assert.Equal(3, ClassFactory.newPowerPlanManager().Plans.Count);
        }

        [Fact]
        public void APreferredPlanReplacesTheOneOfItsPersonalityAndItsDefaultReturnsWhenItGoes()
        {
            var manager = ClassFactory.newPowerPlanManager();
            var created = manager.create(Personality.HighPerformance, "Games");
            var highPerformance = plan(manager, Personality.HighPerformance.Id);

            // Preferring the created plan takes the High performance slot: the default plan moves
            // to AdditionalPlans, and the FlyoutKey value named by the personality's Id now holds
            // the created plan's Id.
            manager.prefer(created);
            Assert.Contains(created, manager.PreferredPlans);
            Assert.Contains(highPerformance, manager.AdditionalPlans);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FlyoutKey))
                Assert.Equal(created.Id.ToString(), key.GetValue(Personality.HighPerformance.Id.ToString()));
            // The created plan plus the two remaining preferred defaults gives 3; the High
            // performance default is no longer preferred.
            Assert.Equal(3, ClassFactory.newPowerPlanManager().PreferredPlans.Count(p => p.Id == created.Id || p.Default));

            // Once the preferred plan is deleted, the High performance default returns both to
            // PreferredPlans and to the FlyoutKey value.
            manager.delete(created);
            Assert.Contains(highPerformance, manager.PreferredPlans);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FlyoutKey))
                Assert.Equal(highPerformance.Id.ToString(), key.GetValue(Personality.HighPerformance.Id.ToString()));
        }

        [Fact]
        public void APreferredPlanWithNoOtherPlanOfItsPersonalityIsDeleted()
        {
            var manager = ClassFactory.newPowerPlanManager();
            var created = manager.create(Personality.HighPerformance, "Games");
            manager.prefer(created);
            // The personality's default is deleted first, so the preferred plan has no other plan
            // of its personality; 3 defaults + 1 created − 2 deleted leaves 2.
            manager.delete(plan(manager, Personality.HighPerformance.Id));

            manager.delete(created);
            Assert.Equal(2, ClassFactory.newPowerPlanManager().Plans.Count);
            Assert.DoesNotContain(created, manager.PreferredPlans);
        }

        [Fact]
        public void APlanNeverSavedInTheApplicationsPlansIsDeletedFromThemAndTheRestSaved()
        {
            string saved = SettingsDS.appDSFile;
            // The plan file is pointed into this test's stub folder, and finally restores the
            // static field so later tests read the usual file.
            SettingsDS.appDSFile = System.IO.Path.Combine(stubDir, "plans.xml");
            try
            {
                var manager = ClassFactory.newPowerPlanManager();
                var plans = new PowerPlanDS { DS = new SettingsDS() };
                // Balanced is saved and Power saver is deleted without ever having been saved; the
                // file must end up holding Balanced's guid alone.
                plans.save(plan(manager, Personality.Balanced.Id));
                plans.delete(plan(manager, Personality.PowerSaver.Id));
                var file = new SettingsDS();
                file.ReadXml(SettingsDS.appDSFile);
                Assert.Equal(new[] { Personality.Balanced.Id }, file.Plans.Rows.Cast<SettingsDS.PlansRow>().Select(row => row.guid));
            }
            finally
            {
                SettingsDS.appDSFile = saved;
            }
        }

        [Fact]
        public void RestoringTheDefaultPlansDropsCustomPlansAndPrefersTheDefaults()
        {
            var manager = ClassFactory.newPowerPlanManager();
            var created = manager.create(Personality.Balanced, "Office");
            manager.prefer(created);
            manager.activate(created);

            // Restoring drops the Office plan, so 3 plans remain, Balanced is active again and all
            // three defaults are preferred.
            manager.restoreDefaultPlans();
            Assert.Equal(3, manager.Plans.Count);
            Assert.Equal(Personality.Balanced.Id, manager.ActivePlan.Id);
            Assert.Equal(3, manager.PreferredPlans.Count);
        }

        [Fact]
        public void TheCatalogueShowsOnlySubGroupsWhoseHardwareIsPresent()
        {
            var laptop = ClassFactory.newPowerPlanManager();
            Assert.Contains(laptop.SubGroups, s => s.Name == "Battery");
            var display = setting(laptop, DisplayOff);
            Assert.True(display.isRange);
            Assert.Equal("Seconds", display.asRange.Units);
            var lid = laptop.SubGroups.Single(s => s.Name == "Power buttons and lid").Settings.Single();
            Assert.Equal(new[] { "Do nothing", "Sleep", "Hibernate", "Shut down" }, lid.asDiscrete.PossibleValues.Select(v => v.Name));

            // Leaving only the brightness class removes the battery, so the next manager's
            // catalogue drops the Battery subgroup.
            Environment.SetEnvironmentVariable("WMI_CLASSES", "WmiMonitorBrightnessMethods");
            Assert.DoesNotContain(ClassFactory.newPowerPlanManager().SubGroups, s => s.Name == "Battery");
        }

        [Fact]
        public void APlainSettingIsLocalizedLikeTheOthers()
        {
            var plain = new Setting { Name = @"%ResourcesPath%\name", Description = "Plain" };
            // parsed replaces %ResourcesPath% in Name with "res" on the same object it was given
            // and returns that object.
            Assert.Same(plain, new SettingsLocalizer { ResourcesPath = "res" }.parsed(plain));
            Assert.Equal(@"res\name", plain.Name);
        }

        [Fact]
        public void ASettingEditedOnOnePlanIsSavedOrCancelled()
        {
            var manager = ClassFactory.newPowerPlanManager();
            var display = setting(manager, DisplayOff);
            // The selected plan starts with a display-off value of 600 on AC.
            Assert.Equal(600, display.CurrentACIndex);

            display.CurrentACIndex = 120;
            manager.updateSetting(display);
            Assert.True(manager.IsDirty);
            // Cancel discards the staged 120 and puts 600 back into the same setting object.
            manager.cancel();
            Assert.False(manager.IsDirty);
            Assert.Equal(600, display.CurrentACIndex);

            display.CurrentACIndex = 120;
            manager.updateSetting(display);
            // Update commits the change: a fresh manager reads 120, while Power saver keeps its
            // own 300, so the edit reached only the selected plan.
            manager.update();
            Assert.False(manager.IsDirty);
            var again = ClassFactory.newPowerPlanManager();
            Assert.Equal(120, setting(again, DisplayOff).CurrentACIndex);
            again.SelectedPlan = plan(again, Personality.PowerSaver.Id);
            Assert.Equal(300, setting(again, DisplayOff).CurrentACIndex);
        }

        [Fact]
        public void ASettingEditedOnAllPlansReachesEveryPlan()
        {
            var manager = ClassFactory.newPowerPlanManager();
            // Selecting the first editable entry makes the edit reach every plan, as the DCValues
            // check on each plan shows.
            manager.SelectedPlan = manager.EditablePlans[0];
            var display = setting(manager, DisplayOff);
            display.CurrentDCIndex = 60;
            manager.updateSetting(display);
            manager.update();

            var again = ClassFactory.newPowerPlanManager();
            Assert.All(again.Plans, p => Assert.Equal(60, p.DCValues[DisplayOff]));
        }

        [Fact]
        public void RestoringAPlanTakesThePersonalityDefaultsOrTheSystemOnes()
        {
            var manager = ClassFactory.newPowerPlanManager();
            manager.SelectedPlan = plan(manager, Personality.HighPerformance.Id);
            var display = setting(manager, DisplayOff);
            var hybrid = setting(manager, HybridSleep);
            display.CurrentACIndex = 5;
            hybrid.CurrentACIndex = 0;
            manager.updateSetting(display);
            manager.updateSetting(hybrid);
            manager.update();

            // Restoring High performance resets display-off to 900 and hybrid sleep to 1, but only
            // stages them, so IsDirty is true.
            manager.SelectedPlan.restore();
            Assert.Equal(900, setting(manager, DisplayOff).CurrentACIndex);
            Assert.Equal(1, setting(manager, HybridSleep).CurrentACIndex);
            Assert.True(manager.IsDirty);
        }

        [Fact]
        public void ARangeAcceptsOnlyValuesFromItsMinimumToItsMaximum()
        {
            var manager = ClassFactory.newPowerPlanManager();
            var display = setting(manager, DisplayOff);
            // AC and DC are checked separately and isValid needs both: 18000 is in range and 18001
            // is not; 0 is in range and -1 is not.
            display.CurrentACIndex = 18000;
            Assert.True(display.isValid);
            display.CurrentACIndex = 18001;
            Assert.False(display.isACValid);
            Assert.False(display.isValid);
            display.CurrentACIndex = 0;
            display.CurrentDCIndex = -1;
            Assert.True(display.isACValid);
            Assert.False(display.isDCValid);
        }

        [Fact]
        public void ADiscreteSettingAcceptsOnlyTheIndexOfAPossibleValue()
        {
            var manager = ClassFactory.newPowerPlanManager();
            var lid = manager.SubGroups.Single(s => s.Name == "Power buttons and lid").Settings.Single();
            // The lid setting has four possible values, so indexes 0 to 3 are valid; a DC index of
            // -1 makes the whole setting invalid even though AC 0 is valid.
            lid.CurrentACIndex = 3;
            Assert.True(lid.isValid);
            lid.CurrentACIndex = 4;
            Assert.False(lid.isACValid);
            lid.CurrentACIndex = 0;
            lid.CurrentDCIndex = -1;
            Assert.False(lid.isValid);
        }
    }
}
