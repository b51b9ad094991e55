/*
 * Drives a HID lighting controller through fixed 9-byte reports. The command methods check a
 * static connection flag on Hid and fail fast with false or NOTCONNECTED. Each command fills a
 * buffer and hands it to SendCommand, which stamps report ID 0x02; replies come back through
 * GetReport with report ID 0x01. Multi-byte data goes out as BULK_START/data pairs closed by a
 * single BULK_END. A firmware upgrade moves the device to its bootloader product ID, flashes it
 * and waits for the normal ID to return, while a static flag tells writers to hold off; insertion
 * events are queued and handled on a dedicated thread that reopens the device.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    /// <summary>
    /// Work items passed from the insertion handler to the consumer thread; None is what the
    /// consumer acts on (doing nothing) when it cannot take the queue lock in time.
    /// </summary>
    public enum DeviceAction
    {
        None = 0,
        Connected,
        Disconnected
    };

    /// <summary>
    /// HIDevice must be assigned before any call that uses it, and Watcher before
    /// RegisterForWatcherEvents, or no events are handled.
    /// </summary>
    public class APIClass : GarriVel.MasterIOBoard.Communication.LightsAPI, System.IDisposable
    {
        /// <summary>
        /// One report-ID byte followed by 8 payload bytes; every buffer built here has this length,
        /// so each data chunk carries at most 8 bytes.
        /// </summary>
        private const uint REPORT_LENGTH = 9;
        /// <summary>
        /// Product ID the device is searched under after CallBootloader; executeWriteFirmware waits
        /// for it before flashing.
        /// </summary>
        private const ushort BOOTLOADER_PID = 0x8514;
        /// <summary>
        /// Static, so an upgrade run by one instance is visible through every instance's
        /// IsWritingFirmware.
        /// </summary>
        private static bool isWritingFirmware = false;

        public Hid HIDevice;
        private readonly Queue<DeviceAction> queue = new Queue<DeviceAction>();
        private Thread threadDeviceAction = null;
        /// <summary>
        /// Auto-reset: each Set releases one WaitOne in consumeQueue and the event closes again; a
        /// Set with no waiter stays pending until the next wait.
        /// </summary>
        private readonly AutoResetEvent threadDeviceActionWait = new AutoResetEvent(false);
        /// <summary>
        /// Cleared only by Dispose; consumeQueue checks it at the top of each pass.
        /// </summary>
        private bool continueRunning = true;
        
        public HIDDeviceWatcher Watcher { private get; set; }

        public bool IsConnected
        {
            get
            {
                // Reads a static member of Hid, not the instance property HIDevice.IsConnected
                // that OpenDevice uses.
                return Hid.isConnected;
            }
        }

        public DeviceStatus Status
        {
            get
            {
                if (!this.IsConnected)
                    return DeviceStatus.THREAD_STATUS_NOTCONNECTED;

                // When connected, the status is queried from the device on every read.
                return this.HIDevice.GetQuicksilverStatus();
            }
        }

        public bool IsWritingFirmware
        {
            get
            {
                return isWritingFirmware;
            }
        }

        /// <summary>
        /// A packet of exactly this length is taken to be in the 12-byte explicit layout and
        /// converted to the 9-byte layout before sending.
        /// </summary>
        private const int EXPLICIT_FORMAT_LENGTH = 12;

        #region Generic Code

        /// <summary>
        /// Connects if needed, then opens if needed, then checks the product ID: a match returns
        /// the device's own status, any other ID on an open device reports UPGRADING, and a device
        /// that never opens reports NOTCONNECTED.
        /// </summary>
        public DeviceStatus OpenDevice()
        {
            DeviceStatus status = DeviceStatus.THREAD_STATUS_NOTCONNECTED;
            bool isConnected = this.HIDevice.IsConnected;

            if (!isConnected)
            {
                HIDevice.ConnectDevice();
                isConnected = this.HIDevice.IsConnected;
            }

            if (isConnected && !this.HIDevice.IsOpen)
                this.HIDevice.OpenDevice();

            if(this.HIDevice.IsOpen)
            {
                ushort pid = Hid.GetPID();
                if (pid == DeviceSettings.ProductId)
                    status = this.HIDevice.GetQuicksilverStatus();
                else
                    status = DeviceStatus.THREAD_STATUS_UPGRADING;
            }

            return status;
        }

        /// <summary>
        /// Unlike OpenDevice, this always calls ConnectDevice and opens only on a matching PID, so
        /// a device found under another PID stays unopened and reports NOTCONNECTED rather than
        /// UPGRADING.
        /// </summary>
        private DeviceStatus forceOpenELCDevice()
        {
            DeviceStatus status = DeviceStatus.THREAD_STATUS_NOTCONNECTED;

            this.HIDevice.ConnectDevice();

            bool isConnected = this.HIDevice.IsConnected;

            if (isConnected)
            {
                ushort pid = Hid.GetPID();

                if (pid == DeviceSettings.ProductId)
                {
                    this.HIDevice.OpenDevice();

                    if (this.HIDevice.IsOpen)
                    {
                        status = this.HIDevice.GetQuicksilverStatus();
                    }
                }
            }

            return status;
        }

        public bool SendCommand(byte[] reportPacket)
        {
            if (!this.IsConnected)
                return false;

            IntPtr hidHandle = Hid.GetDeviceHandle();

            // Only a 12-byte packet is replaced by a translated copy; any other length is sent
            // from the caller's own array.
            if (reportPacket.Length == EXPLICIT_FORMAT_LENGTH)
                reportPacket = PackageTranslator.FromExplicit12CommandsToOptimized9CommandsFormat(reportPacket);

            // The pause runs before every send, so a transfer of N packets takes at least N × 5
            // ms.
            Thread.Sleep(5);

            // Overwrites byte 0 of the caller's buffer, so builders can leave index 0 at zero and
            // put the command in byte 1.
            reportPacket[0] = 0x02;

            return Hid.SetReport(hidHandle, reportPacket, REPORT_LENGTH);
        }
        #endregion

        
        #region Communication

        /// <summary>
        /// A failed send reports NOTCONNECTED without polling; otherwise the call blocks until the
        /// device reports READY or the poll limit in waitForReadyOrTimeout is reached.
        /// </summary>
        public DeviceStatus SendResetCommand(ResetModifiers resetModifier)
        {
            if (!this.IsConnected)
                return DeviceStatus.THREAD_STATUS_NOTCONNECTED;

            byte[] commandReset = new byte[REPORT_LENGTH];
            commandReset[1] = CommandID.RESET;
            commandReset[2] = (byte)resetModifier;
            commandReset[3] = 0;
            commandReset[4] = 0;

            bool result = SendCommand(commandReset);

            if (!result)
                return DeviceStatus.THREAD_STATUS_NOTCONNECTED;

            return waitForReadyOrTimeout();
        }

        /// <summary>
        /// Polls status up to 2000 times with no delay between polls, so the wait depends on how
        /// long each status query takes. When READY is never seen, the last non-ready status is
        /// returned.
        /// </summary>
        private DeviceStatus waitForReadyOrTimeout()
        {
            bool isReady = false;
            int counter = 0;
            DeviceStatus status = DeviceStatus.THREAD_STATUS_RESETTING;

            while (!isReady)
            {
                // Checked before each query, so at most 2000 status queries run; the counter grows
                // only on non-ready results.
                if (counter == 2000)
                    break;

                status = this.HIDevice.GetQuicksilverStatus();
                isReady = status == DeviceStatus.THREAD_STATUS_READY;

                if (!isReady)
                    counter++;
            }

            // For example, a device that stays RESETTING through all 2000 polls returns RESETTING,
            // not a distinct timeout value.
            if (!isReady)
                return status;
            else
                return DeviceStatus.THREAD_STATUS_READY;
        }

        public bool SendStartCommand(bool overridePowerStatus)
        {
            if (!this.IsConnected)
                return false;

            byte[] commandStart = new byte[REPORT_LENGTH];
            commandStart[1] = CommandID.IND_START;
            // Convert.ToByte(bool) yields 1 for true and 0 for false.
            commandStart[2] = Convert.ToByte(overridePowerStatus);

            return SendCommand(commandStart);
        }

        public bool SendTimingCommand(int timing)
        {
            if (!this.IsConnected)
                return false;

            byte[] commandTiming = new byte[REPORT_LENGTH];
            commandTiming[1] = CommandID.TIMING;
            // Only the low 16 bits are sent, high byte first: 1000 (0x03E8) gives byte 2 = 0x03
            // and byte 3 = 0xE8, while 70000 (0x11170) arrives as 0x1170.
            commandTiming[2] = (byte)((timing & 0xFF00) >> 8);
            commandTiming[3] = (byte)(timing & 0xFF);            

            return SendCommand(commandTiming);
        }

        public bool WriteModel(string modelName)
        {
            if (!this.IsConnected)
                return false;

            byte[] data = new ASCIIEncoding().GetBytes(modelName);
            byte length = (byte)modelName.Length;
            // The chunk count comes from the name length: a 20-character name gives three chunks,
            // the last carrying 4 characters followed by zero padding.
            return writeMultiplePackets(DataID.MICROCONTROLLERINFO, data, length);
        }

        public bool ReadModel(out string response)
        {
            response = "";

            if (!this.IsConnected)
                return false;

            // The buffer holds the report ID plus 8 bytes, so ReadModel yields at most 8
            // characters.
            byte[] data = new byte[REPORT_LENGTH];

            bool result = readDataPacket(DataID.MICROCONTROLLERINFO, data);
            if (result)
                response = convertToString(data);

            return result;
        }

        private string convertToString(byte[] data)
        {
            string convertedString;
            try
            {
                // Byte 0 is the report ID (0x01); the text follows it. Only NUL padding is
                // trimmed.
                string aux = System.Text.Encoding.ASCII.GetString(data, 1, data.Length - 1);
                convertedString = aux.Trim(new char[] { '\0' });
            }
            catch
            {
                return "";
            }

            return convertedString;
        }

        /// <summary>
        /// Sends READ_VERSION, then reads an input report whose 8 bytes after the ID are parsed as
        /// a decimal int, e.g. ASCII "00000123" gives 123. If the read fails, version stays -1; if
        /// the text does not parse, int.TryParse sets version to 0 and the method returns false.
        /// </summary>
        public bool GetFirmwareVersion(out int version)
        {
            version = -1;

            if (!this.IsConnected)
                return false;

            byte[] dataPacket = new byte[REPORT_LENGTH];
            dataPacket[1] = CommandID.READ_VERSION;
            bool result = SendCommand(dataPacket);
            if (!result)
                return false;

            IntPtr hidHandle = Hid.GetDeviceHandle();

            byte[] dataArray = new byte[REPORT_LENGTH];
            dataArray[0] = 0x01;
            result = Hid.GetReport(hidHandle, (int)EGALRALIXV3PRODS.EGALRALIX_PID_QUICKSILVER, dataArray, REPORT_LENGTH);
            if (result)
            {
                string versionStr = System.Text.Encoding.ASCII.GetString(dataArray, 1, 8);
                result = int.TryParse(versionStr, out version);
            }

            return result;
        }

        public bool ClearVisualization(DataID id)
        {
            if (!this.IsConnected)
                return false;

            // 640 zero bytes, written under the given id as 80 chunks of 8 (161 reports in all).
            byte[] emptyVisualization = new byte[8 * 8 * 10];
            return writeMultiplePackets(id, emptyVisualization, emptyVisualization.Length);
        }

        public bool WriteStart(DataID id)
        {
            if (!this.IsConnected)
                return false;

            byte[] commandStart = new byte[REPORT_LENGTH];
            commandStart[1] = CommandID.BULK_START;
            commandStart[2] = (byte)id;

            return SendCommand(commandStart);
        }

        public bool WriteFinished()
        {
            if (!this.IsConnected)
                return false;

            byte[] commandStop = new byte[REPORT_LENGTH];
            commandStop[1] = CommandID.BULK_END;
            commandStop[2] = 0x00;

            return SendCommand(commandStop);
        }

        /// <summary>
        /// Each chunk costs two reports: a BULK_START carrying the id, then up to 8 data bytes in
        /// bytes 1-8; one BULK_END closes the whole transfer. arrayLength only sets the chunk
        /// count, rounded up and at least one, so a length of 0 still sends one all-zero chunk.
        /// Copying stops at the end of dataArray, leaving the rest of a short chunk zero.
        /// </summary>
        private bool writeMultiplePackets(DataID id, byte[] dataArray, int arrayLength)
        {
            byte[] packet = new byte[REPORT_LENGTH];
            int numberOfCommandsToSend;
            if (arrayLength <= 8)
            {
                numberOfCommandsToSend = 1;
            }
            else
            {
                numberOfCommandsToSend = arrayLength / 8;
                int mod = arrayLength % 8;
                if (mod > 0)
                    ++numberOfCommandsToSend;
            }

            bool result = true;
            int dataReferenceIndex = 0;
            for (; numberOfCommandsToSend > 0; numberOfCommandsToSend--)
            {
                // Clearing bytes 1-8 keeps values from the previous packet out of this one; byte 0
                // is rewritten by SendCommand anyway.
                Array.Clear(packet, 1, packet.Length - 1);// we dont want to clear the first byte
                packet[1] = CommandID.BULK_START;
                packet[2] = (byte)id;
                result = SendCommand(packet);
                if (!result)
                    break;

                Array.Clear(packet, 1, packet.Length - 1);// we dont want to clear the first byte
                // i runs from 1 to 8, so the payload never lands in the report-ID slot.
                for (int i = 1; i < REPORT_LENGTH && dataReferenceIndex < dataArray.Length; ++i)
                    packet[i] = dataArray[dataReferenceIndex++];

                result = SendCommand(packet);
                if (!result)
                    break;
            }

            // A failed send stops the loop at once and skips BULK_END.
            if (!result)
                return false;

            Array.Clear(packet, 1, packet.Length - 1);// we dont want to clear the first byte
            packet[1] = CommandID.BULK_END;
            packet[2] = 0x00;
            return SendCommand(packet);
        }

        /// <summary>
        /// Sends READ_DATA for id, then reads one 9-byte input report into the caller's buffer,
        /// which must be at least REPORT_LENGTH long; byte 0 is preset to report ID 0x01 before the
        /// read.
        /// </summary>
        private bool readDataPacket(DataID id, byte[] dataArray)
        {
            byte[] dataPacket = new byte[REPORT_LENGTH];
            dataPacket[1] = CommandID.READ_DATA;
            dataPacket[2] = (byte)id;

            bool result = SendCommand(dataPacket);
            if (!result)
                return false;

            IntPtr hidHandle = Hid.GetDeviceHandle();

            dataArray[0] = 0x01;
            return Hid.GetReport(hidHandle, (int)EGALRALIXV3PRODS.EGALRALIX_PID_QUICKSILVER, dataArray, REPORT_LENGTH);
        }
        #endregion


        #region Firmware Upgrade
        /// <summary>
        /// The flag is shared by every instance, and is cleared however the upgrade ends, an
        /// exception included.
        /// </summary>
        public bool WriteFirmware(string romFile, bool verify)
        {
            isWritingFirmware = true;
            bool result;
            try
            {
                result = executeWriteFirmware(romFile);
            }
            finally
            {
                isWritingFirmware = false;
            }
            return result;
        }

        /// <summary>
        /// Steps in order: ask the running firmware to enter its bootloader, wait for
        /// BOOTLOADER_PID, open it, load the hex file, flash, exit the bootloader, close the
        /// handle, then wait for the normal product ID and reopen. A failure before flashing
        /// returns false at once.
        /// </summary>
        private bool executeWriteFirmware(string romFile)
        {
            if (!this.IsConnected)
                return false;

            BootloaderCommunication bootComm = new BootloaderCommunication();
            bootComm.CallBootloader();
            bool returnResult = tryFindDevice(BOOTLOADER_PID);

            if(!returnResult)
                return false;

            this.HIDevice.OpenDevice();
            this.HIDevice.ConnectDevice();

            bool result = this.HIDevice.IsOpen;
            if(!result)
                return false;

            bootComm.InitializeBuffers();

            result = bootComm.ParseHexFile(romFile);
            if (!result)
                return false;

            // Allows up to three Upgrade attempts with 5 s after a failure; the counter is checked
            // before the pause, so the sequence is fail, wait, fail, wait, fail, stop.
            byte retry = 3;
            result = false;
            while (!result) 
            {
                result = bootComm.Upgrade();
                if (--retry == 0) 
                {
                    break;
                }
                if (!result)
                {                    
                    Thread.Sleep(5000);
                }
            }
            if(result)
                bootComm.ExitBootloader();

            // The handle is closed whether or not flashing succeeded; after a failure nothing is
            // reopened.
            this.HIDevice.CloseElcDevice(Hid.GetDeviceHandle());

            if(result)
            {
                // Up to six searches for the normal product ID, each tryFindDevice taking up to 20
                // s plus 5 s after each miss, so about 150 s at worst before giving up.
                int cycles = 0;
                bool found = false;
                while (cycles++ < 6 && !found)
                {
                    found = tryFindDevice((ushort)EGALRALIXV3PRODS.EGALRALIX_PID_QUICKSILVER);
                    if (!found)
                        Thread.Sleep(5000);
                }

                if (!found)
                    return false;

                this.HIDevice.OpenDevice();
                this.HIDevice.ConnectDevice();
                result = this.HIDevice.IsOpen;
            }

            return result;
        }

        /// <summary>
        /// Sleeps 5 s before every probe, so even a device that is already present costs 5 s, and a
        /// missing one costs about 20 s over four tries.
        /// </summary>
        private bool tryFindDevice(ushort productId)
        {
            bool result = false;
            const int MAX_RETRIES = 4;
            int counter = 0;
            while (!result && (counter++ < MAX_RETRIES))
            {
                Thread.Sleep(5000);
                result = this.HIDevice.FindDevice((int)EGALRALIXV3PRODS.EGALRALIX_DAWN_VID, productId);
            }

            return result;
        }      
        #endregion


        /// <summary>
        /// Without a Watcher nothing is started. Otherwise it clears queued actions, starts the
        /// consumer thread, subscribes to insertions and starts the watcher.
        /// </summary>
        public void RegisterForWatcherEvents()
        {
            if (Watcher == null)
                return;
            // clean up queue first.
            queue.Clear();
            threadDeviceAction = new Thread(consumeQueue);
            threadDeviceAction.Start();
            Watcher.DeviceInserted += new DeviceChangedEventHandle(watcher_DeviceInserted);
            Watcher.Start();
        }

        /// <summary>
        /// Takes one action per pass and blocks on the wait handle when the queue is empty. A
        /// Connected action reopens the device through forceOpenELCDevice and discards its status.
        /// If the lock is not taken within 5 s, the action stays None and the item stays queued for
        /// the next pass.
        /// </summary>
        private void consumeQueue()
        {
            while (continueRunning)
            {
                if (queue.Count > 0)
                {
                    DeviceAction deviceAction = DeviceAction.None;
                    if (Monitor.TryEnter(queue, 5000))
                    {
                        deviceAction = queue.Dequeue();
                        Monitor.Exit(queue);
                    }

                    switch (deviceAction)
                    {
                        case DeviceAction.Connected:
                            forceOpenELCDevice();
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
        /// Runs on the watcher's event thread. If the queue lock is not taken within 5 s, the
        /// insertion is dropped; the handle is set only after the lock is released, so the woken
        /// consumer can take it.
        /// </summary>
        private void watcher_DeviceInserted()
        {
            if (!Monitor.TryEnter(queue, 5000))
                return;

            queue.Enqueue(DeviceAction.Connected);

            Monitor.Exit(queue);
            threadDeviceActionWait.Set();
        }

        /// <summary>
        /// Clearing the flag and then setting the handle wakes a consumer blocked in WaitOne so it
        /// sees the flag and ends its loop; Dispose does not wait for that thread to finish.
        /// </summary>
        public void Dispose()
        {
            if (Watcher != null)
            {
                Watcher.Stop();
                Watcher.DeviceInserted -= watcher_DeviceInserted;
            }
            continueRunning = false;
            threadDeviceActionWait.Set();
        }

        public List<uint> ReadLedColorDefaults()
        {
            return null;
        }

        public DeviceStatus ForceConnection()
        {
            return forceOpenELCDevice();
        }

        public void EnteringIntoS3()
        {
            
        }

        public void ResumingFromS3()
        {
            
        }


        public bool SetDimligths(DimLigthsMode mode, int brightness)
        {
            if(!IsConnected)
                return false;

            byte[] data = new byte[REPORT_LENGTH];
            data[1] = CommandID.SET_DIMLIGTHS;
            // Only the low 8 bits are kept: 100 sends 0x64, 300 sends 44.
            data[2] = (byte)brightness; 
            data[3] = 0x00; // Always on
            // Any mode other than AfterInactivity sends 0 in byte 3.
            if (mode == DimLigthsMode.AfterInactivity)
                data[3] = 0x01; // Auto

            return SendCommand(data);
        }
    }
}
