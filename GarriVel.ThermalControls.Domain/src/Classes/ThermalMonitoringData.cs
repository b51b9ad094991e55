/*
 * Holds the latest thermal reading of one monitored sensor or fan; the polling loop replaces it in
 * place.
 */
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ThermalMonitoringData
    {
        #region Fields
        public int ReferenceCounter;
        #endregion
        #region Properties
        public ThermalElement ThermalElement { get; set; }
        #endregion
        #region Constructors
        public ThermalMonitoringData(ThermalElement value)
		{
			ThermalElement = value;
		}
        #endregion
    }
}
