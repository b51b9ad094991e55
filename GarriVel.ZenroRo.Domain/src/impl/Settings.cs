using System;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// Ids of the power settings the domain reads, writes and watches, and the values that stand
    /// for "not given" in the settings catalogue. The fields are not readonly because
    /// RegisterPowerSettingNotification takes them by reference.
    /// </summary>
    public class Settings
    {
        public static Guid Additional = GarriVel.ZenroRo.COM.Settings.Additional;
        public static Guid PasswordOnWake = GarriVel.ZenroRo.COM.Settings.PasswordOnWake;
        public static Guid Personality = new Guid("245d8541-3943-4422-b025-13a784f679b7");
        public static Guid PowerSource = new Guid("5d3e9a59-e9d5-4b00-a6bd-ff34ff516548");
        public static Guid BatteryRemaining = new Guid("a7ad8041-b45a-4cae-87a3-eecbb468a9e1");
        /// <summary>
        /// No system setting: the id under which a power status change (PBT_APMPOWERSTATUSCHANGE)
        /// reaches its watchers.
        /// </summary>
        public static Guid PowerStatusChange = new Guid("7d9b5f1e-5a8c-4b4e-9c51-0a0d2a7f3c01");

        public const int undefinedIndex = -1;
        public const int undefinedMin = 0;
        public const int undefinedMax = int.MaxValue;
        public const int undefinedInc = 1;
    }
}
