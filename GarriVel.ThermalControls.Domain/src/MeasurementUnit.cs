/*
 * Units attached to a thermal value, as named: RPM, C, F.
 */
namespace GarriVel.ThermalControls.Domain
{
    public enum MeasurementUnit { RPM, C, F}
}
