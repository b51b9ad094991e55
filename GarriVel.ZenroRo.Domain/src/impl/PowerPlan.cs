/*
 * Keeps one power scheme's values in memory as two pairs of dictionaries keyed by setting GUID:
 * current edits and last saved values, for AC and DC. read loads the saved pair from the system
 * and copies it into the current pair. The update methods and restore change only the current
 * pair, update writes the differences and makes them saved, and cancel discards edits. read must
 * run before any value is edited or compared.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// One plan of the system. Holds the AC and DC value index of every setting of the
    /// catalogue; edits stay in memory until update writes the changed ones.
    /// </summary>
    public class PowerPlan : IPowerPlan
    {
        readonly IPowerProf api;
        readonly IList<ISubGroup> subGroups;
        /// <summary>
        /// Optional elevated writer; while it is null, admin-only settings go through api like any
        /// other.
        /// </summary>
        GarriVel.ZenroRo.COM.IPowerProf com;

        /// <summary>
        /// read gives all four dictionaries the same keys, and every lookup below assumes it did.
        /// </summary>
        Dictionary<Guid, int> acValues = new Dictionary<Guid, int>();
        Dictionary<Guid, int> dcValues = new Dictionary<Guid, int>();
        Dictionary<Guid, int> savedACValues = new Dictionary<Guid, int>();
        Dictionary<Guid, int> savedDCValues = new Dictionary<Guid, int>();

        public PowerPlan(Guid id, IPowerProf api, IList<ISubGroup> subGroups)
        {
            this.Id = id;
            this.api = api;
            this.subGroups = subGroups;
        }

        public Guid Id { get; private set; }
        public Personality Personality { get; set; }
        public Dictionary<Guid, int> ACValues { get { return acValues; } }
        public Dictionary<Guid, int> DCValues { get { return dcValues; } }

        string name;
        /// <summary>
        /// A new name is written to the system at once.
        /// </summary>
        public string Name
        {
            get { return name; }
            // The system write comes first, so if it throws, the cached name stays unchanged.
            set { api.PowerWriteFriendlyName(Id, value); name = value; }
        }

        string description;
        public string Description
        {
            get { return description; }
            set { api.PowerWriteDescription(Id, value); description = value; }
        }

        public bool Active { get; set; }

        /// <summary>
        /// The default plans are those whose id is a personality's.
        /// </summary>
        public bool Default { get { return Personality.byId(Id) != null; } }

        /// <summary>
        /// Neither a default plan nor the active one may be deleted.
        /// </summary>
        public bool Disposable { get { return !Default && !Active; } }

        /// <summary>
        /// True once any current index differs from its saved one, for example after updateACValue
        /// changes an index from 1 to 3.
        /// </summary>
        public bool IsDirty { get { return !sameValues(acValues, savedACValues) || !sameValues(dcValues, savedDCValues); } }

        public GarriVel.ZenroRo.COM.IPowerProf Com { set { com = value; } }

        static bool sameValues(Dictionary<Guid, int> values, Dictionary<Guid, int> saved)
        {
            // Only keys of the current dictionary are checked; a key missing from saved throws
            // KeyNotFoundException.
            foreach (KeyValuePair<Guid, int> value in values)
                if (saved[value.Key] != value.Value)
                    return false;
            return true;
        }

        /// <summary>
        /// Flattens every subgroup's settings in list order. It is lazy, so it sees the catalogue
        /// as it is at iteration time.
        /// </summary>
        IEnumerable<ISetting> settings
        {
            get
            {
                foreach (ISubGroup subGroup in subGroups)
                    foreach (ISetting setting in subGroup.Settings)
                        yield return setting;
            }
        }

        ISetting setting(Guid id)
        {
            foreach (ISetting setting in settings)
                if (setting.Id == id)
                    return setting;
            return null;
        }

        /// <summary>
        /// Reads name, description, personality and every value from the system, dropping edits.
        /// </summary>
        public void read()
        {
            name = api.PowerReadFriendlyName(Id);
            description = api.PowerReadDescription(Id);
            // The personality comes from this plan's own AC index for the Settings.Personality
            // setting of the Settings.Additional subgroup.
            Personality = Personality.byIndex(api.PowerReadACValueIndex(Id, Settings.Additional, Settings.Personality));
            foreach (ISetting setting in settings)
            {
                savedACValues[setting.Id] = api.PowerReadACValueIndex(Id, setting.SubGroup.Id, setting.Id);
                savedDCValues[setting.Id] = api.PowerReadDCValueIndex(Id, setting.SubGroup.Id, setting.Id);
            }
            // Copying saved into current leaves IsDirty false right after a read.
            cancel();
        }

        public bool updateACValue(Guid key, int value)
        {
            // A key that read never stored throws KeyNotFoundException. With the index at 2,
            // passing 2 returns false; passing 4 stores it and returns true.
            if (acValues[key] == value)
                return false;
            acValues[key] = value;
            return true;
        }

        public bool updateDCValue(Guid key, int value)
        {
            if (dcValues[key] == value)
                return false;
            dcValues[key] = value;
            return true;
        }

        /// <summary>
        /// Writes every changed value. Admin-only settings go through the elevated COM writer
        /// once it is set. The active plan is set active again so the system applies them.
        /// </summary>
        public void update()
        {
            if (!IsDirty)
                return;
            foreach (ISetting setting in settings)
            {
                // Each power source is compared and written on its own, so an AC-only edit causes
                // no DC write.
                if (acValues[setting.Id] != savedACValues[setting.Id])
                {
                    // The elevated writer takes only a flag, so any non-zero index becomes true.
                    if (setting.isUacControlled && com != null)
                        com.setACPasswordOnWake(Id, acValues[setting.Id] != 0);
                    else
                        api.PowerWriteACValueIndex(Id, setting.SubGroup.Id, setting.Id, acValues[setting.Id]);
                }
                if (dcValues[setting.Id] != savedDCValues[setting.Id])
                {
                    if (setting.isUacControlled && com != null)
                        com.setDCPasswordOnWake(Id, dcValues[setting.Id] != 0);
                    else
                        api.PowerWriteDCValueIndex(Id, setting.SubGroup.Id, setting.Id, dcValues[setting.Id]);
                }
            }
            // These are copies, so later edits to the current dictionaries don't reach the saved
            // ones.
            savedACValues = new Dictionary<Guid, int>(acValues);
            savedDCValues = new Dictionary<Guid, int>(dcValues);
            // Setting the active plan active again makes the system apply the new values now.
            if (Active)
                api.PowerSetActiveScheme(Id);
        }

        public void cancel()
        {
            // These are copies again, so edits after a cancel leave the saved values intact.
            acValues = new Dictionary<Guid, int>(savedACValues);
            dcValues = new Dictionary<Guid, int>(savedDCValues);
        }

        public void restore()
        {
            // Changes only the in-memory values; update must follow for them to reach the system.
            foreach (ISetting setting in settings)
                restoreSetting(setting);
        }

        /// <summary>
        /// Takes the catalogue's default for this plan's personality, or the system's default
        /// where the catalogue gives none.
        /// </summary>
        public void restoreSetting(ISetting setting)
        {
            var perPersonality = setting as SettingWithDefaultsPerPersonality;
            // A per-personality setting in a Balanced plan yields DefaultBalancedACIndex, or its
            // core default when that is undefined. A plain setting yields its DefaultACIndex.
            int ac = perPersonality != null ? perPersonality.DefaultACIndexFor(Personality) : setting.DefaultACIndex;
            int dc = perPersonality != null ? perPersonality.DefaultDCIndexFor(Personality) : setting.DefaultDCIndex;
            // When that index is still Settings.undefinedIndex, the system's default for this
            // scheme is read instead.
            updateACValue(setting.Id, ac != Settings.undefinedIndex ? ac : api.PowerReadACDefaultIndex(Id, setting.SubGroup.Id, setting.Id));
            updateDCValue(setting.Id, dc != Settings.undefinedIndex ? dc : api.PowerReadDCDefaultIndex(Id, setting.SubGroup.Id, setting.Id));
        }

        public void copyTo(IPowerPlan plan)
        {
            // DC values are looked up with the AC keys. The target holds them as edits until its
            // own update.
            foreach (Guid key in acValues.Keys)
            {
                plan.updateACValue(key, acValues[key]);
                plan.updateDCValue(key, dcValues[key]);
            }
        }

        public void copyDirtyTo(IPowerPlan plan)
        {
            foreach (Guid key in acValues.Keys)
            {
                // Only this plan's edits are passed on; the target keeps its own value wherever
                // this plan has none.
                if (acValues[key] != savedACValues[key])
                    plan.updateACValue(key, acValues[key]);
                if (dcValues[key] != savedDCValues[key])
                    plan.updateDCValue(key, dcValues[key]);
            }
        }

        public override bool Equals(object obj)
        {
            // Equal to any IPowerPlan with the same Id, whatever its type, so two objects for one
            // scheme count as one plan in lists and dictionaries.
            return obj is IPowerPlan && (obj as IPowerPlan).Id.Equals(Id);
        }

        public override int GetHashCode()
        {
            // Hashes the Id alone to stay consistent with Equals.
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            // Null until read or the Name setter sets it.
            return name;
        }
    }
}
