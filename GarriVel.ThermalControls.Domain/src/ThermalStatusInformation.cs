/*
 * Settable description of one thermal status item: id, type, name, current value and a gadget
 * flag.
 */
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.Domain
{
    public interface ThermalStatusInformation
    {
        string Id { get; set; }
        ThermalType ThermalType { get; set; }
        string Name { get; set; }
        ThermalValue ThermalValue { get; set; }

        bool IsGadget { get; set; }
    }
}
