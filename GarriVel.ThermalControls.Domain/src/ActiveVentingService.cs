/*
 * Contract for an active-venting service. It exposes the current venting settings read through a
 * profile service and builds equatable commands that change the fixed position, the power-on
 * behavior or the fan-speed trigger. Refresh reloads that state.
 */
using GarriVel.ThermalControls.Domain.Profiles;

namespace GarriVel.ThermalControls.Domain
{
    public interface ActiveVentingService
    {
        string PCModel { get; }
        ProfileService ProfileService { get; set; }
        bool ActiveVentingHasFixedPosition { get; }
        int ActiveVentingPosition { get; }
        bool ActiveVentingHasFlareUpVentFan { get; }
        bool ActiveVentingHasTriggerPoint { get; }
        int Percentage { get; }
        string FanId { get; }
        EquatableCommand NewActiveVentingFixedPositionCommand(bool isFixed, int position);
        EquatableCommand NewActiveVentingPowerOnBehaviorCommand(bool isFlareUpVentFan);
        EquatableCommand NewActiveVentingUseFanSpeedCommand(bool IsOpenVent, string Fan, int Percentage);
        void Refresh();
    }
}
