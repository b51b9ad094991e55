/*
 * Wraps the power management functions the domain calls. These enumerate schemes, subgroups and
 * settings; read and write their names, descriptions, ranges and value indexes; create, copy,
 * activate and delete schemes; and query power capabilities. Every scheme, subgroup and setting is
 * named by GUID, and value indexes are kept apart for AC and DC power.
 */
using System;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// The power plan API (PowrProf) as the domain uses it; impl.PowerProf maps it to the DLL.
    /// </summary>
    public interface IPowerProf
    {
        Guid PowerGetActiveScheme();
        /// <summary>
        /// The three overloads walk, by a zero-based index, the schemes, the subgroups of a scheme,
        /// and the settings of a subgroup.
        /// </summary>
        Guid PowerEnumerate(int index);
        Guid PowerEnumerate(int index, Guid scheme);
        Guid PowerEnumerate(int index, Guid scheme, Guid subGroup);
        /// <summary>
        /// The number of GUIDs passed chooses whether a scheme, a subgroup or a setting is named.
        /// The description readers and the writers below follow the same pattern.
        /// </summary>
        string PowerReadFriendlyName(Guid scheme);
        string PowerReadFriendlyName(Guid scheme, Guid subGroup);
        string PowerReadFriendlyName(Guid scheme, Guid subGroup, Guid setting);
        bool isHiddenSetting(Guid subGroup, Guid setting);
        string PowerReadDescription(Guid scheme);
        string PowerReadDescription(Guid scheme, Guid subGroup);
        string PowerReadDescription(Guid scheme, Guid subGroup, Guid setting);
        string PowerReadValueUnitsSpecifier(Guid subGroup, Guid setting);
        bool isRangePowerSetting(Guid subGroup, Guid setting);
        /// <summary>
        /// These read one setting's current index in one scheme, separately for AC and DC; the
        /// write pair below changes them.
        /// </summary>
        int PowerReadACValueIndex(Guid scheme, Guid subGroup, Guid setting);
        int PowerReadDCValueIndex(Guid scheme, Guid subGroup, Guid setting);
        /// <summary>
        /// Possible values are addressed by index within a discrete setting, while min, max and
        /// increment describe a range setting.
        /// </summary>
        string PowerReadPossibleFriendlyName(int index, Guid subGroup, Guid setting);
        void PowerWritePossibleFriendlyName(int index, Guid subGroup, Guid setting, string name);
        int PowerReadValueMin(Guid subGroup, Guid setting);
        /// <summary>
        /// The maximum is unsigned while min and increment are signed, and PowerWriteValueMax takes
        /// the same types.
        /// </summary>
        uint PowerReadValueMax(Guid subGroup, Guid setting);
        int PowerReadValueInc(Guid subGroup, Guid setting);
        void PowerWriteACValueIndex(Guid scheme, Guid subGroup, Guid setting, int value);
        void PowerWriteDCValueIndex(Guid scheme, Guid subGroup, Guid setting, int value);
        void PowerWriteACDefaultIndex(Guid scheme, Guid subGroup, Guid setting, int index);
        void PowerWriteDCDefaultIndex(Guid scheme, Guid subGroup, Guid setting, int index);
        /// <summary>
        /// Returns the GUID of the new copy of the source scheme.
        /// </summary>
        Guid PowerDuplicateScheme(Guid source);
        void PowerWriteFriendlyName(Guid scheme, string name);
        void PowerWriteFriendlyName(Guid scheme, Guid subGroup, string name);
        void PowerWriteFriendlyName(Guid scheme, Guid subGroup, Guid setting, string name);
        void PowerWriteDescription(Guid scheme, string name);
        void PowerWriteDescription(Guid scheme, Guid subGroup, string name);
        void PowerWriteDescription(Guid scheme, Guid subGroup, Guid setting, string name);
        void PowerDeleteScheme(Guid scheme);
        void PowerSetActiveScheme(Guid scheme);
        /// <summary>
        /// These edit setting definitions rather than a scheme's values: creating a setting or a
        /// possible value, removing a setting or a whole subgroup, and writing its range, units and
        /// attributes.
        /// </summary>
        void PowerCreateSetting(Guid subGroup, Guid setting);
        void PowerCreatePossibleSetting(int index, Guid subGroup, Guid setting);
        void PowerRemovePowerSetting(Guid subGroup, Guid setting);
        void PowerRemovePowerSetting(Guid subGroup);
        void PowerWriteValueIncrement(Guid subGroup, Guid setting, int inc);
        void PowerWriteValueMin(Guid subGroup, Guid setting, int min);
        void PowerWriteValueMax(Guid subGroup, Guid setting, uint max);
        void PowerWriteValueUnitsSpecifier(Guid subGroup, Guid setting, string units);
        void PowerWriteSettingAttributes(Guid subGroup, Guid setting, int attrs);
        void PowerWritePossibleValue(int index, Guid subGroup, Guid setting);
        int PowerReadDCDefaultIndex(Guid scheme, Guid subGroup, Guid setting);
        int PowerReadACDefaultIndex(Guid scheme, Guid subGroup, Guid setting);
        int PowerReadPossibleValue(int index, Guid subGroup, Guid setting);
        /// <summary>
        /// Returns the whole capabilities structure; the two methods that follow each answer one
        /// capability question.
        /// </summary>
        SYSTEM_POWER_CAPABILITIES GetPwrCapabilities();
        bool isPwrHibernateAllowed();
        bool sleepButtonPresent();
        /// <summary>
        /// Restores every default scheme, or only the one given.
        /// </summary>
        void PowerRestoreDefaultPowerSchemes();
        void PowerRestoreIndividualDefaultPowerScheme(Guid scheme);
    }
}
