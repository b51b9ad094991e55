/*
 * Disposable contract for talking to the board. It reports the model, thermal configuration and
 * chassis venting support, and pushes active-venting and fan settings. It also reads sensor
 * temperatures and fan RPM, opens the door or closes vents, and is told when the system enters or
 * leaves S3.
 */
using System;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Communication.ActiveVenting;

namespace GarriVel.ThermalControls.Domain
{
    public interface CommunicationService : IDisposable
    {
        string Model { get; }
        ThermalConfiguration ThermalConfiguration { get; }
        void SetActiveVentingFixedPosition(ActiveVentingFixedPosition activeVentingFixedPosition);
        void SetActiveVentingPowerOnBehavior(ActiveVentingPowerOnBehavior activeVentingPowerOnBehavior);
        void SetActiveVentingUseFanSpeed(ActiveVentingUseFanSpeed activeVentingUseFanSpeed);
        bool SupportAutomaticDoor { get; }
        bool IsChassisSupportingVenting { get; }
        bool OpenDoor();
        ThermalElement GetSensorTemperature(SensorID sensorID);
        ThermalElement GetRPMFan(FanID fanID);
        void SetFanControlMode(FanMode FanMode);
        void SetFixedFanSpeed(FanID FanID, int Perc);
        void EnteringIntoS3();
        void ResumingFromS3();
        void CloseVents();
    }
}
