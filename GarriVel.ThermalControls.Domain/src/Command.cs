/*
 * Minimal command contract: a single action run by Execute.
 */
namespace GarriVel.ThermalControls.Domain
{
    public interface Command
    {
        void Execute();
    }
}
