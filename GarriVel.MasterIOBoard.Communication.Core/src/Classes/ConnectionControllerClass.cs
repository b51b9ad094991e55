/*
 * Wraps a LightsAPI instance behind connection, reset and S3 sleep/resume calls. Any exception
 * from the API becomes a false result or a silent return. Connect, force and reset refuse with
 * false while API.IsWritingFirmware is true. API must be set before use, as ObjectFactory does.
 */
using System;

namespace GarriVel.MasterIOBoard.Communication.Core.Classes
{
    public class ConnectionControllerClass : MarshalByRefObject, ConnectionController, IDisposable
    {
        #region ConnectionController members

        public LightsAPI API { get; set; }

        /// <summary>
        /// Reads straight through to API with no try, so it throws when API is unset.
        /// </summary>
        public DeviceStatus Status { get { return API.Status; } }

        public bool ConnectIfNeeded()
        {
            try
            {
                if (API.IsWritingFirmware)
                {
                    return false;
                }

                if (API.IsConnected == false)
                {
                    API.OpenDevice();
                }

                // Second attempt: ForceConnection runs only when OpenDevice did not leave the
                // device connected.
                if (API.IsConnected == false)
                {
                    API.ForceConnection();
                }

                return API.IsConnected;
            }
            catch { }

            return false;
        }

        public bool ForceConnection()
        {
            try
            {
                if (API.IsWritingFirmware)
                {
                    return false;
                }
                
                API.ForceConnection();

                return API.IsConnected;
            }
            catch { }

            return false;
        }

        public bool Reset(ResetModifiers modifier)
        {
            try
            {
                if (API.IsWritingFirmware)
                {
                    return false;
                }

                // Success means the device answers Idle to the reset; any other status gives
                // false.
                return API.SendResetCommand(modifier) == DeviceStatus.Idle;
            }
            catch { }

            return false;
        }
        public void Dispose()
        {
            try
            {
                ((IDisposable)API).Dispose();
            }
            catch { }
        }
        public void EnteringIntoS3()
        {
            try
            {
                // Forwarded even while firmware is being written, since no IsWritingFirmware check
                // is made here.
                API.EnteringIntoS3();
            }
            catch { }
        }
        public void ResumingFromS3()
        {
            try
            {
                API.ResumingFromS3();
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// A null lease gives remoting proxies to this object an unlimited lifetime.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
