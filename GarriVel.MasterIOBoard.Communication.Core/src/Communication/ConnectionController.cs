using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.MasterIOBoard.Communication
{
    /// <summary>
    /// Keeps a board connected: connect or force a reconnection, reset, and the sleep hooks.
    /// </summary>
    public interface ConnectionController
    {
        DeviceStatus Status { get; }
        bool ConnectIfNeeded();
        bool ForceConnection();
        bool Reset(ResetModifiers modifier);
        void EnteringIntoS3();
        void ResumingFromS3();
    }
}
