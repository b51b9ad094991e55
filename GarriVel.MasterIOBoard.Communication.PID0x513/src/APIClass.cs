/*
 * Drives a USB HID I/O board with 9-byte output reports. Each command puts its command byte at
 * index 1, and SendCommand sets byte 0 to 0x02 and writes the report through the static Hid layer.
 * Reads send a request, then fetch a 9-byte input report whose ID byte is 0x01. Bulk data goes out
 * through writeMultiplePackets as start/data pairs closed by a finish command. Firmware writing
 * switches the board to its bootloader, flashes a HEX file with BootloaderCommunication and waits
 * for the application to return. A background thread drains a queue filled by the watcher's insert
 * event and reopens the device unless S3 sleep is in progress; Dispose ends that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.MasterIOBoard.Communication.PID0x513
{
    public class APIClass : MarshalByRefObject, API, LightsAPI, IDisposable, USBAPI, ThermalAPI, VentingAPI, AutomaticDoorAPI
    {
        /// <summary>
        /// Report size in bytes: byte 0 is the report ID and bytes 1..8 are the payload.
        /// </summary>
        const uint REPORT_LENGTH = 9;
        /// <summary>
        /// A 12-byte packet given to SendCommand is converted to the 9-byte layout before it is
        /// sent.
        /// </summary>
        const int EXPLICIT_FORMAT_LENGTH = 12;
        /// <summary>
        /// Delays in milliseconds and attempt counts for SetFixedFanSpeed and SetFanControlMode.
        /// </summary>
        const int SET_FAN_SPEED_DELAY = 300;
        const int SET_FAN_MODE_DELAY = 500;
        const int SET_FAN_SPEED_MAX_ITERATION = 3;
        const int SET_FAN_MODE_MAX_ITERATION = 5;
        /// <summary>
        /// Write-only. While it is null, RegisterForWatcherEvents does nothing.
        /// </summary>
        public HIDDeviceWatcher Watcher
        {
            private get;
            set;
        }
        public Hid HIDevice;
        /// <summary>
        /// Static, so it is shared by every instance. It is true only while WriteFirmware runs.
        /// </summary>
        private static bool isWritingFirmware = false;

        /// <summary>
        /// Shared by the watcher callback and the consumer thread. Both lock on the queue object
        /// itself with Monitor.
        /// </summary>
        private readonly Queue<DeviceAction> queue = new Queue<DeviceAction>();
        /// <summary>
        /// Wakes the consumer thread when an action is queued or when Dispose runs.
        /// </summary>
        private readonly AutoResetEvent threadDeviceActionWait = new AutoResetEvent(false);
        private Thread threadDeviceAction;
        private bool continueRunning = true;
        public bool IsConnected
        {
            get
            {
                // Reads the static Hid flag, not the HIDevice instance.
                return Hid.isConnected;
            }
        }
        public DeviceStatus Status
        {
            get
            {
                if (!IsConnected)
                {
                    return DeviceStatus.UnknownError;
                }
                return HIDevice.GetStatus();
            }
        }
        public bool IsWritingFirmware
        {
            get
            {
                return APIClass.isWritingFirmware;
            }
        }
        public bool SupportAutomaticDoor
        {
            // The chassis type is queried on every access.
            get { return HIDevice.GetChassisType() == ChassisType.AW2525h; }
        }
		
        public bool OpenDoor()
        {
            // Short-circuits: the door command is sent only when the chassis supports it and the
            // door reports closed. Otherwise the result is false and nothing is sent.
            return SupportAutomaticDoor && HIDevice.IsDoorClosed() && activateDoor(DoorAction.CONTROLS_LIFT_DOOR);
        }

        private bool activateDoor(DoorAction doorModifier)
        {
            if (!IsConnected)
                return false;

            byte[] reportPacket = new byte[APIClass.REPORT_LENGTH];
            reportPacket[1] = 0x19;
            reportPacket[2] = (byte)doorModifier;
            return SendCommand(reportPacket);
        }

       

        /// <summary>
        /// Set between EnteringIntoS3 and ResumingFromS3. While it is set, ForceConnection does not
        /// reopen the device.
        /// </summary>
        private bool s3ModeInProgress;

        /// <summary>
        /// Connects if needed, then opens the device. If the product ID is not the application PID,
        /// the result is IsBootloader without a status query. If the device never opens, the result
        /// is UnknownError.
        /// </summary>
        public DeviceStatus OpenDevice()
        {
            DeviceStatus status = DeviceStatus.UnknownError;
            bool connected = this.HIDevice.IsConnected;
            if (!connected)
            {
                connected = this.connect();
            }
            if (connected && !this.HIDevice.IsOpen)
            {
                this.HIDevice.OpenDevice();
            }
            if (this.HIDevice.IsOpen)
            {
                ushort pid = Hid.GetPID();
                if (pid != Hid.ELCAppPID)
                {
                    status = DeviceStatus.IsBootloader;
                }
                else
                {
                    status = this.HIDevice.GetStatus();
                }
            }
            return status;
        }
        private bool connect()
        {
            this.HIDevice.ConnectDevice();
            return this.HIDevice.IsConnected;
        }
        /// <summary>
        /// Unlike OpenDevice, this always reconnects and opens only when the application PID is
        /// present. A bootloader PID yields UnknownError.
        /// </summary>
        private DeviceStatus forceOpenELCDevice()
        {
            DeviceStatus result = DeviceStatus.UnknownError;
            this.HIDevice.ConnectDevice();
            if (this.HIDevice.IsConnected && Hid.GetPID() == Hid.ELCAppPID)
            {
                this.HIDevice.OpenDevice();
                if (this.HIDevice.IsOpen)
                {
                    result = this.HIDevice.GetStatus();
                }
            }
            return result;
        }

        public bool SendCommand(byte[] reportPacket)
        {
            bool result = false;
            if (IsConnected)
            {
                if (reportPacket.Length == EXPLICIT_FORMAT_LENGTH)
                {
                    // This command is in the wrong format - convert it
                    reportPacket = PackageTranslator.FromExplicit12CommandsToOptimized9CommandsFormat(reportPacket);
                }

                // Every command passes through here, so the 5 ms pause adds up. Clearing 640 bytes
                // takes 80 start/data pairs plus a finish, which is 161 reports and at least 805
                // ms of sleeping.
                Thread.Sleep(5);
                // The report ID is set here, so callers leave byte 0 zero. The caller's array is
                // changed in place unless it was converted.
                reportPacket[0] = 0x02;
                result = Hid.SetReport(reportPacket, APIClass.REPORT_LENGTH);
            }
            return result;
        }
        public DeviceStatus SendResetCommand(ResetModifiers resetModifier) 
        {
            if (!IsConnected)
                return DeviceStatus.UnknownError;

            byte[] ReportPacket = new byte[APIClass.REPORT_LENGTH];
            ReportPacket[1] = 0x07;
            ReportPacket[2] = (byte)resetModifier;
            ReportPacket[3] = 0x00;
            ReportPacket[4] = 0x00;
            bool isSend = SendCommand(ReportPacket);
            if (!isSend)
                return DeviceStatus.UnknownError;
            // A reset to the bootloader returns at once, without polling the status.
            if (ResetModifiers.RESET_TO_BOOTLOADER == resetModifier)
                return DeviceStatus.IsBootloader;

            return waitForReadyOrTimeout();
        }
        /// <summary>
        /// Polls GetStatus up to 2000 times with no delay between polls. On timeout it returns the
        /// last status read instead of a fixed error.
        /// </summary>
        private DeviceStatus waitForReadyOrTimeout()
        {
            bool isReady = false;
            int count = 0;
            DeviceStatus status = DeviceStatus.NotInitialized;
            while (!isReady && count < 2000)
            {
                status = HIDevice.GetStatus();
                isReady = status == DeviceStatus.Ready;
                if (!isReady)
                    count++;
            }
            if (!isReady)
                return status;
            return DeviceStatus.Ready;
        }
        public bool SendStartCommand(bool overridePowerStatus)
        {
            if (!IsConnected)
                return false;

            byte[] reportPacket = new byte[APIClass.REPORT_LENGTH];
            reportPacket[1] = 0x05;
            // A true value is sent as 1 and false as 0.
            reportPacket[2] = Convert.ToByte(overridePowerStatus);
            return SendCommand(reportPacket);
        }

        public bool SendTimingCommand(int timing)
        {
            if (!IsConnected)
                return false;

            byte[] reportPacket = new byte[APIClass.REPORT_LENGTH];
            reportPacket[1] = 0x0E;
            // Only the low 16 bits are sent, big-endian in bytes 2-3. For example, 1000 = 0x03E8
            // is sent as 0x03, 0xE8.
            reportPacket[2] = (byte)((timing & 0xFF00) >> 8);
            reportPacket[3] = (byte)(timing & 0x00FF);

            return SendCommand(reportPacket);
        }

        public bool WriteModel(string modelName)
        {
            if (!IsConnected)
                return false;

            byte[] modelData = new ASCIIEncoding().GetBytes(modelName);
            // The character count is used as the data length. ASCII encoding gives one byte per
            // character, so an 11-character name goes out as 2 packets.
            byte totalPackets = (byte) modelName.Length;
            return writeMultiplePackets(DataID.PLATFORM_NAME, modelData, totalPackets);
        }
		
        public bool ReadModel(out string response)
        {
            ChassisType chassis = HIDevice.GetChassisType();
            // The model comes from the chassis type, not from device memory. Undefined gives an
            // empty string and false.
            response = chassis == ChassisType.Undefined ? "" : chassis.ToString();
            return response != "";
        }
        public bool GetFirmwareVersion(out int version)
        {
            version = -1;
			
			if (!IsConnected)
			    return false;
				
            byte[] reportPacket = new byte[APIClass.REPORT_LENGTH];
            reportPacket[1] = 0x0B;
            bool isSend = SendCommand(reportPacket);
			
			if (!isSend)
			    return false;
				
            byte[] responsePacket = new byte[APIClass.REPORT_LENGTH];
            responsePacket[0] = 0x01;
            isSend = Hid.GetReport(Hid.ELCAppPID, responsePacket, APIClass.REPORT_LENGTH);
			
            if (isSend)
            {
                // Bytes 1-8 are read as ASCII decimal digits. If they do not parse, TryParse sets
                // version to 0 and returns false.
                string versionText = Encoding.ASCII.GetString(responsePacket, 1, 8);
                isSend = int.TryParse(versionText, out version);
            }
            return isSend;
        }
		
        public bool ClearVisualization(DataID id)
        {
            if (!IsConnected) 
                return false;
			
            // 640 zero bytes are written as 80 data packets.
            byte[] data = new byte[640];
            return writeMultiplePackets(id, data, data.Length);
        }
		
        public bool WriteStart(DataID id)
        {
            if (!this.IsConnected)
            {
                return false;
            }
            byte[] reportPacket = new byte[APIClass.REPORT_LENGTH];
            // Command 8 opens a data transfer and command 9 closes it, the same bytes
            // writeMultiplePackets sends.
            reportPacket[1] = 8;
            reportPacket[2] = (byte)id;
            return this.SendCommand(reportPacket);
        }
        public bool WriteFinished()
        {
            if (!this.IsConnected)
            {
                return false;
            }
            byte[] reportPacket = new byte[APIClass.REPORT_LENGTH];
            reportPacket[1] = 9;
            reportPacket[2] = 0;
            return this.SendCommand(reportPacket);
        }
        /// <summary>
        /// Each 8-byte chunk is preceded by a start command (8, id), and the data report carries
        /// the chunk in bytes 1-8. The packet count is rounded up: 20 bytes gives 2 full packets
        /// plus 1 with 4 bytes and zero padding. A length of 0 still sends one all-zero packet. The
        /// first failed send stops the loop, and then the finish command is not sent.
        /// </summary>
        private bool writeMultiplePackets(DataID id, byte[] dataArray, int arrayLength)
        {
            byte[] ReportPacket = new byte[APIClass.REPORT_LENGTH];
            int numberOfPackets;
            if (arrayLength <= 8)
                numberOfPackets = 1;
            else
            {
                numberOfPackets = arrayLength / 8;
                int rest = arrayLength % 8;
                if (rest > 0)
                    numberOfPackets++;
            }
            bool isSent = true;
            int index = 0;
            
            for (; numberOfPackets > 0; numberOfPackets--)
            {
                // Clears bytes 1..8 so the previous packet's bytes cannot carry over. Byte 0 is
                // set by SendCommand.
                Array.Clear(ReportPacket, 1, ReportPacket.Length - 1);
                ReportPacket[1] = 8;
                ReportPacket[2] = (byte)id;
                isSent = this.SendCommand(ReportPacket);
                if (!isSent)
                    break;
                Array.Clear(ReportPacket, 1, ReportPacket.Length - 1);
                // The copy is bounded by the array length, so a larger arrayLength is padded with
                // zeros.
                for (long i = 1; i < 9 && index < dataArray.Length; i++)
                    ReportPacket[i] = dataArray[index++];
                isSent = this.SendCommand(ReportPacket);
                if (!isSent)
                    break;
            }
            if (!isSent)
                return false;
            Array.Clear(ReportPacket, 1, ReportPacket.Length - 1);
            ReportPacket[1] = 9;
            ReportPacket[2] = 0;
            return this.SendCommand(ReportPacket);
        }
        public bool WriteFirmware(string romFile, bool verify)
        {
            // The flag is cleared in finally, so it resets even if flashing throws.
            isWritingFirmware = true;
            bool res;
            try
            {
                res = executeWriteFirmware(romFile);
            }
            finally
            {
                isWritingFirmware = false;
            }
            return res;
        }
        private bool executeWriteFirmware(string romFile)
        {
            if (!IsConnected)
                return false;
			
            // The vent settings are reset before the bootloader takes over. These calls sleep 4 s
            // and 400 ms internally.
            SetActiveVentingFixedPositionPersistent(VentsPosition.NONE);
            SetActiveVentingPowerOnBehavior(VentsPosition.NONE);
            SetActiveVentsTrigger(VentsReference.NONE, 0xFFFF);
            Thread.Sleep(400);

	        BootloaderCommunication bootloader = new BootloaderCommunication();
            bootloader.CallBootloader();
            // tryFindDevice waits 5 s before each of up to 4 lookups, so this can take 20 s.
            if (!tryFindDevice(Hid.BootloaderPID))
                return false;

            HIDevice.OpenDevice();
            HIDevice.ConnectDevice();
            bool result = HIDevice.IsOpen;
            if (!result)
                return false;
			
            bootloader.InitializeBuffers();
            result = bootloader.ParseHexFile(romFile);
            if (!result)
                return false;
		
            // Upgrade is tried at most 3 times, with 5 s between failures. After the third attempt
            // the loop exits without sleeping.
            byte retryCount = 3;
            result = false;
            while (!result)
            {
                result = bootloader.Upgrade();
                retryCount--;
                if (retryCount == 0)
                    break;
                if (!result)
                    Thread.Sleep(5000);
            }
            // The bootloader is exited only on success, but the handle is closed in both cases.
            if (result)
                bootloader.ExitBootloader();
            HIDevice.CloseElcDevice(Hid.GetDeviceHandle());
		
            if (result)
            {
                int count = 0;
                bool found = false;
                // Up to 6 searches for the application PID, each lasting up to 20 s. A 15 s wait
                // follows before the device is reopened.
                while (count++ < 6 && !found)
                {
                    found = tryFindDevice(Hid.ELCAppPID);
                    if (!found)
                        Thread.Sleep(10);
                }
                if (!found)
                    return false; //Download firmware fail

                Thread.Sleep(15000);
                HIDevice.OpenDevice();
                HIDevice.ConnectDevice();
                result = HIDevice.IsOpen;
            }
            if (!result)
                return false;

            // Flashing counts as successful only if a normal reset then reaches Ready.
            return SendResetCommand(ResetModifiers.NORMAL) == DeviceStatus.Ready;
        }
        public bool RebootUSBAndConnect()
        {
            byte[] reportBuffer = new byte[APIClass.REPORT_LENGTH];
            // The command byte is the value 12 (0x0C). The send result is ignored, and the device
            // is reopened after 10 s.
            reportBuffer[1] = EXPLICIT_FORMAT_LENGTH;
            SendCommand(reportBuffer);
			
            Thread.Sleep(10000);
			
            HIDevice.OpenDevice();
            HIDevice.ConnectDevice();
            return HIDevice.IsOpen;
        }

        /// <summary>
        /// The sleep comes before each lookup, so even an immediate match costs 5 s.
        /// </summary>
        private bool tryFindDevice(ushort productId)
        {
            bool found = false;
            int count = 0;
            while (!found && count < 4)
            {
                count++;
                Thread.Sleep(5000);
                found = HIDevice.FindDevice(Hid.VendorId, productId);
            }
            return found;
        }

        /// <summary>
        /// Clears stale actions and starts the consumer thread before subscribing, so queued
        /// inserts always have a reader.
        /// </summary>
        public void RegisterForWatcherEvents()
        {
            if (Watcher == null)
                return;

            queue.Clear();
            threadDeviceAction = new Thread(consumeQueue);
            threadDeviceAction.Start();
            Watcher.DeviceInserted += watcher_DeviceInserted;
            
            Watcher.Start();
        }

        /// <summary>
        /// Waits on the event while the queue is empty. If the lock is not obtained within 5 s, the
        /// action stays None and nothing runs. Only Connected triggers work.
        /// </summary>
        private void consumeQueue()
        {
            while (continueRunning)
            {
                if (queue.Count > 0)
                {
                    DeviceAction action = DeviceAction.None;
                    if ( Monitor.TryEnter( queue, 5000 ))
                    {
                        action = queue.Dequeue();
                        Monitor.Exit(queue);
                    }
                    switch (action)
                    {
                        case DeviceAction.Connected:
                            ForceConnection();
                            break;
                    }
                }
                else
                {
                    threadDeviceActionWait.WaitOne();
                }
            }
        }

        /// <summary>
        /// If the lock is not obtained within 5 s, the insert is dropped and the consumer is not
        /// signalled.
        /// </summary>
        private void watcher_DeviceInserted()
        {
            if (Monitor.TryEnter(queue, 5000))
            {
                queue.Enqueue(DeviceAction.Connected);
                Monitor.Exit(queue);
                threadDeviceActionWait.Set();
            }
        }
        public void Dispose()
        {
            if (Watcher != null)
            {
                Watcher.Stop();
                Watcher.DeviceInserted -= watcher_DeviceInserted;
            }
            // Clearing the flag before signalling lets the woken consumer see it and leave its
            // loop.
            continueRunning = false;
            threadDeviceActionWait.Set();
        }

        public List<uint> ReadLedColorDefaults()
        {
            return null;
        }

        public DeviceStatus ForceConnection()
        {
            // During S3 the device is not reopened, and the result is UnknownError.
            if (!s3ModeInProgress)
                return forceOpenELCDevice();
            return DeviceStatus.UnknownError;
        }

        public bool SetActiveVentingFixedPositionPersistent(VentsPosition position)
        {
            if (!IsConnected)
                return false;
            // A fixed 4 s pause comes before every persistent write.
            Thread.Sleep(4000);
            byte[] positions = new byte[8] { (byte)position, 0, 0, 0, 0, 0, 0, 0 };
            bool result = writeMultiplePackets(DataID.VENTS_ACTIVE_POSITION_DEFAULT, positions, positions.Length);
            if (result)
                result = SetActiveVentingFixedPosition(position);
            return result;
        }
        public bool SetActiveVentingPowerOnBehavior(VentsPosition position)
        {
            // There is no connection check here. A disconnected device makes SendCommand return
            // false, so this returns false.
            byte[] positions = new byte[8] { (byte)position, 0, 0, 0, 0, 0, 0, 0 };
            return writeMultiplePackets(DataID.VENTS_PWRON_POSITION, positions, positions.Length);
        }
        public bool SetActiveVentsTrigger(VentsReference elementID, ushort triggerValue)
        {
            if (!IsConnected)
                return false;
            Thread.Sleep(400);
            // The element ID goes in data byte 0 and the trigger value big-endian in bytes 1-2.
            // During firmware writing, 0xFFFF is sent as 0xFF, 0xFF.
            byte[] trigger = new byte[8] { (byte)elementID, (byte)((triggerValue & 0xFF00) >> 8), (byte)(triggerValue & 0x00ff), 0, 0, 0, 0, 0 };
            return writeMultiplePackets(DataID.VENTS_TRIGGER, trigger, trigger.Length);
        }

        public ThermalConfiguration ReadThermalConfiguration()
        {
            return HIDevice.GetThermalConfiguration();
        }

        public ThermalElement ReadSensorTemperature(SensorID sensorID)
        {
            double temperature = 0.0;
            // Byte 2 carries the sensor ID with bit 7 cleared. For example, 0x85 becomes 0x05.
            byte[] reportPacket = new byte[9] { 0x02, 0x16, 
                                                (byte)((int)sensorID & (~(1 << 7))), 
                                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
            bool result = SendCommand(reportPacket);
            if (!result)
                return new SensorElement(temperature, false);
            Thread.Sleep(DeviceSettings.DeviceResponseDelay);

            byte[] responsePacket = new byte[APIClass.REPORT_LENGTH];
            responsePacket[0] = 0x01;
            result = Hid.GetReport(Hid.ELCAppPID, responsePacket, APIClass.REPORT_LENGTH);
            if (result)
            {
                // The temperature is byte 0 of the returned buffer, a whole number from 0 to 255.
                // The ID check below compares the sent ID with response byte 1.
                temperature = responsePacket[0];
            }
            bool isTheSameSensorID = reportPacket[2] == responsePacket[1];
            return new SensorElement(temperature, isTheSameSensorID);
        }
        public ThermalElement ReadRPMFan(FanID fanID)
        {
            int speed = 0, speedPerc = 0;
            byte[] reportPacket = new byte[9] {0x02, 0x14, 
                                                (byte)((int)fanID & (~(1 << 7))),
                                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
            bool result = SendCommand(reportPacket);
            if (!result)
                return new FanElement(speed, speedPerc, false);
            Thread.Sleep(DeviceSettings.DeviceResponseDelay);

            byte[] responsePacket = new byte[APIClass.REPORT_LENGTH];
            responsePacket[0] = 0x01;
            result = Hid.GetReport(Hid.ELCAppPID, responsePacket, APIClass.REPORT_LENGTH);
            if (result)
            {
                // Speed is read big-endian from bytes 0-1. The percentage scales byte 2 from
                // 0-255: 128 gives 50.196, which rounds to 50. The fan ID is checked against byte
                // 3.
                speed = responsePacket[0];
                speed <<= 8;
                speed |= responsePacket[1];
                speedPerc = (int)Math.Round((responsePacket[2] / 255.0) * 100, 0);
            }
            bool isTheSameFanID = reportPacket[2] == responsePacket[3];
            return new FanElement(speed, speedPerc, isTheSameFanID);
        }
        public void SetFanControlMode(FanMode fanMode)
        {
            if (!IsConnected)
                return;
            byte[] reportPacket = new byte[9] { 0x02, 0x17, 
                                                0xFF,  //all fans
                                                
                                                (byte)fanMode,   
                                                0x00, 0x00, 0x00, 0x00, 0x00};
            // Sends up to 5 times with 500 ms pauses and stops once GetFanMode reports the
            // requested mode. The outcome is not returned.
            for (int i = 0; i < SET_FAN_MODE_MAX_ITERATION; i++)
            {
                SendCommand(reportPacket);
                Thread.Sleep(SET_FAN_MODE_DELAY);
                FanMode response = HIDevice.GetFanMode();
                if (fanMode == response)
                    break;
            }
        }
        public void SetFixedFanSpeed(FanID fanID, int perc)
        {
            if (!IsConnected)
                return;
            // perc is cast to a byte, so 300 would be sent as 44.
            byte[] reportPacket = new byte[9] { 0x02, 0x15, 
                                                (byte)((int)fanID & (~(1 << 7))), 
                                                (byte)perc,   
                                                0x00, 0x00, 0x00, 0x00, 0x00};

            // Always sends 3 times with a 300 ms pause before each, about 900 ms in all.
            for (int i = 0; i < SET_FAN_SPEED_MAX_ITERATION; i++)
            {
                Thread.Sleep(SET_FAN_SPEED_DELAY);
                SendCommand(reportPacket);
                // Do not read for confirmation from device,
                // we assume that sending the command is all we can do
                // to ensure the command was received.
            }
        }
        public void EnteringIntoS3()
        {
            // The flag is set before the device is notified, so an insert event arriving meanwhile
            // does not reopen it.
            s3ModeInProgress = true;
            HIDevice.EnteringIntoS3();
        }
        public void ResumingFromS3()
        {
            // The device is resumed and reopened before the flag is cleared.
            HIDevice.ResumingFromS3();
            forceOpenELCDevice();
            s3ModeInProgress = false;
        }

        public bool SetDimligths(DimLigthsMode mode, int brightness)
        {
            return false;
        }

        public bool SetActiveVentingFixedPosition(VentsPosition position)
        {
            byte[] reportPacket = new byte[APIClass.REPORT_LENGTH];
            // Command 0x1B with sub-byte 0x02 applies the position at once. There is no connection
            // check.
            reportPacket[1] = 0x1B;
            reportPacket[2] = 0x02;
            reportPacket[3] = (byte)position;

            return SendCommand(reportPacket);
        }
        public override object InitializeLifetimeService()
        {
            // A null lease keeps this remoting object alive for the life of the application
            // domain.
            return null;
        }
    }
}
