/*
 * Hands out each active venting setting as its interface: a new object whose properties start at
 * their defaults (false, zero or null), for the caller to fill in before passing it on.
 */
using GarriVel.ThermalControls.Communication.ActiveVenting;

namespace GarriVel.ThermalControls.Communication.Core
{
    public class ObjectFactory
    {
        public static ActiveVentingFixedPosition NewActiveVentingFixedPosition()
        {
            return new ActiveVentingFixedPositionClass();
        }

        public static ActiveVentingPowerOnBehavior NewActiveVentingPowerOnBehavior()
        {
            return new ActiveVentingPowerOnBehaviorClass();
        }

        public static ActiveVentingUseFanSpeed NewActiveVentingUseFanSpeed()
        {
            return new ActiveVentingUseFanSpeedClass();
        }
    }
}
