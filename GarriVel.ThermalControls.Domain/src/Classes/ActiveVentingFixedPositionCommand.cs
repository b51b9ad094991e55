/*
 * Wraps one vent-position change as a command: Execute pushes ShouldBeFixed and Position into the
 * assigned ProfileService, and IsRedundant compares both values with the service's current
 * ActiveVentingFixedPosition. ProfileService must be set before either member is used.
 */
using System;
using GarriVel.ThermalControls.Communication.ActiveVenting;
using GarriVel.ThermalControls.Domain.Profiles;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ActiveVentingFixedPositionCommand : EquatableCommand, IEquatable<EquatableCommand>, Command
    {
        public SettingType CommandName { get { return SettingType.VentingFixedPosition; } }

        public bool ShouldBeFixed { get; set; }
        public int Position { get; set; }
        public ProfileService ProfileService { get; set; }

        public void Execute()
        {
            ProfileService.SetActiveVentingFixedPosition(ShouldBeFixed, Position);
        }

        public bool IsRedundant
        {
            get
            {
                return ShouldBeFixed == ProfileService.ActiveVentingFixedPosition.ShouldBeFixed
                       && Position == ProfileService.ActiveVentingFixedPosition.Position;
            }
        }

        public virtual bool Equals(EquatableCommand other)
        {
            if (other == null || GetType() != other.GetType())
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // CommandName is a constant, so any two instances of this exact type compare equal
            // whatever their ShouldBeFixed and Position values.
            return CommandName == (other as ActiveVentingFixedPositionCommand).CommandName;
        }
    }
}
