/*
 * Decorates a setting with six extra default indexes, one AC and one DC per personality. Every
 * ISetting member passes straight through to the wrapped core, setters included, so writes through
 * the wrapper change the core. PowerPlan.restoreSetting checks for this type to ask for
 * personality defaults.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// A setting whose default index depends on the plan's personality. Everything else is the
    /// wrapped core setting's.
    /// </summary>
    public class SettingWithDefaultsPerPersonality : ISetting, IWrap<ISetting>
    {
        /// <summary>
        /// The wrapped setting, also exposed as Core; it is never replaced after construction.
        /// </summary>
        readonly ISetting core;

        public SettingWithDefaultsPerPersonality(ISetting core)
        {
            this.core = core;
        }

        public ISetting Core { get { return core; } }

        /// <summary>
        /// Unset properties hold 0, which counts as a real index unless it equals
        /// Settings.undefinedIndex. Only Settings.undefinedIndex sends the lookup to the core.
        /// </summary>
        public int DefaultBalancedACIndex { get; set; }
        public int DefaultBalancedDCIndex { get; set; }
        public int DefaultPerformanceACIndex { get; set; }
        public int DefaultPerformanceDCIndex { get; set; }
        public int DefaultPowerSaverACIndex { get; set; }
        public int DefaultPowerSaverDCIndex { get; set; }

        /// <summary>
        /// The personality's default, or the core's default where the personality has none.
        /// </summary>
        public int DefaultACIndexFor(Personality personality)
        {
            // PowerSaver picks DefaultPowerSaverACIndex. Any personality other than these three
            // gets Settings.undefinedIndex and so falls back to core.DefaultACIndex.
            int index = personality == Personality.HighPerformance ? DefaultPerformanceACIndex
                      : personality == Personality.PowerSaver ? DefaultPowerSaverACIndex
                      : personality == Personality.Balanced ? DefaultBalancedACIndex : Settings.undefinedIndex;
            return index == Settings.undefinedIndex ? core.DefaultACIndex : index;
        }

        public int DefaultDCIndexFor(Personality personality)
        {
            // Same choice as DefaultACIndexFor, made from the DC properties and
            // core.DefaultDCIndex.
            int index = personality == Personality.HighPerformance ? DefaultPerformanceDCIndex
                      : personality == Personality.PowerSaver ? DefaultPowerSaverDCIndex
                      : personality == Personality.Balanced ? DefaultBalancedDCIndex : Settings.undefinedIndex;
            return index == Settings.undefinedIndex ? core.DefaultDCIndex : index;
        }

        public Boolean isDiscrete { get { return core.isDiscrete; } }
        public IDiscrete asDiscrete { get { return core.asDiscrete; } }
        public Boolean isRange { get { return core.isRange; } }
        public IRange asRange { get { return core.asRange; } }
        public Boolean isUacControlled { get { return core.isUacControlled; } }
        public Boolean isValid { get { return core.isValid; } }
        public Boolean isACValid { get { return core.isACValid; } }
        public Boolean isDCValid { get { return core.isDCValid; } }
        public List<IHardwareRequirement> HardwareRequirements { get { return core.HardwareRequirements; } set { core.HardwareRequirements = value; } }
        /// <summary>
        /// These plain defaults are the core's, not per personality, so code that ignores the
        /// personality sees the generic default.
        /// </summary>
        public int DefaultDCIndex { get { return core.DefaultDCIndex; } }
        public int DefaultACIndex { get { return core.DefaultACIndex; } }
        public int CurrentDCIndex { get { return core.CurrentDCIndex; } set { core.CurrentDCIndex = value; } }
        public int CurrentACIndex { get { return core.CurrentACIndex; } set { core.CurrentACIndex = value; } }
        public Boolean Visible { get { return core.Visible; } }
        public Boolean Enabled { get { return core.Enabled; } set { core.Enabled = value; } }
        public ISubGroup SubGroup { get { return core.SubGroup; } set { core.SubGroup = value; } }
        public Guid Id { get { return core.Id; } set { core.Id = value; } }
        public String Name { get { return core.Name; } set { core.Name = value; } }
        public String Description { get { return core.Description; } set { core.Description = value; } }
    }
}
