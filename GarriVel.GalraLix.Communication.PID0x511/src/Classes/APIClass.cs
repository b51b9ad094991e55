/*
 * Drives one HID lighting controller over 9-byte reports: opening it, sending commands, writing
 * data as 8-byte chunks each announced by a 0x08 report and closed by one 0x09 report, reading
 * short ASCII replies with retries, and flashing firmware. Connection state is split between
 * static Hid members (isConnected, isOpen, the device handle) and the HIDevice instance. Watcher
 * plug events are queued by its handlers and handled on a background thread that
 * RegisterForWatcherEvents starts and Dispose ends. A firmware write stops the watcher, resets the
 * board, saves its model name, writes and optionally verifies the ROM, restarts the watcher,
 * reboots the board and writes the name back.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    /// <summary>
    /// Queued by the watcher handlers and read by the consumer thread; None is what the consumer
    /// acts on when it cannot take the queue lock within 5 seconds, and it matches no case, so
    /// nothing happens.
    /// </summary>
    public enum DeviceAction
    {
         None,
         Connected,
         Disconnected
    }
     
    public class APIClass : LightsAPI, IDisposable
    {
        /// <summary>
        /// Shared by the watcher event threads and the consumer thread; Enqueue and Dequeue run
        /// under Monitor on this object, while the consumer reads Count without the lock.
        /// </summary>
        private readonly Queue<DeviceAction> queue = new Queue<DeviceAction>();
        /// <summary>
        /// Set after each enqueue and by Dispose; the consumer blocks on it only while the queue is
        /// empty, and it resets itself when one waiter is released.
        /// </summary>
        private readonly AutoResetEvent threadDeviceActionWait = new AutoResetEvent(false);
        /// <summary>
        /// Byte 0 of every report is zeroed by SendCommand, so bytes 1 to 8 carry the payload,
        /// which is why data moves in 8-byte chunks.
        /// </summary>
        private const uint reportLength = 9;
        /// <summary>
        /// A 12-byte command is translated into the 9-byte form before sending; any other length
        /// goes out as given.
        /// </summary>
        private const int ExplicitFormatLength = 12 ;
        /// <summary>
        /// Static, so every instance sees the same in-progress flag.
        /// </summary>
        private static bool isWritingFirmware;
        public Hid HIDevice;
        private Thread threadDeviceAction;
        /// <summary>
        /// Cleared only by Dispose; the consumer loop ends on its next check after that.
        /// </summary>
        private bool continueRunning = true;

        public APIClass()
        {
        }

        /// <summary>
        /// A null watcher disables plug handling and the stop and restart around firmware writes.
        /// </summary>
        public HIDDeviceWatcher Watcher { private get; set; }

        /// <summary>
        /// Reads the static Hid flag rather than HIDevice, so it changes when the consumer thread
        /// clears that flag on a removal.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return Hid.isConnected;
            }
        }

        public DeviceStatus Status
        {
            get
            {
                if (!IsConnected)
                {
                    return DeviceStatus.ELC_UNKNOWN;
                }
                return HIDevice.GetElcStatus();
            }
        }

        public bool IsWritingFirmware
        {
            get { return isWritingFirmware; }
        }

        /// <summary>
        /// Each step runs only when the previous step left the device in the needed state, so a
        /// device that is already open only has its status read; ELC_UNKNOWN means it never got
        /// open.
        /// </summary>
        public DeviceStatus OpenDevice()
        {

            DeviceStatus status = DeviceStatus.ELC_UNKNOWN;
            if (!HIDevice.IsConnected)
            {
                HIDevice.ConnectDevice();
            }

            if (HIDevice.IsConnected && !HIDevice.IsOpen)
            {
                HIDevice.OpenElcDevice();
            }

            if (HIDevice.IsOpen)
            {
                status = HIDevice.GetElcStatus();
            }

            return status;
        }        

        /// <summary>
        /// Unlike OpenDevice, always reconnects, and opens only when the static PID matches
        /// DeviceSettings.ProductId; any other device or a failed open yields ELC_UNKNOWN.
        /// </summary>
        private DeviceStatus forceOpenELCDevice()
        {
            DeviceStatus status = DeviceStatus.ELC_UNKNOWN;
            HIDevice.ConnectDevice();

            if (HIDevice.IsConnected && Hid.GetPID() == DeviceSettings.ProductId)
            {
                HIDevice.OpenElcDevice();
                if (HIDevice.IsOpen)
                {
                    status = HIDevice.GetElcStatus();
                }
            }
            return status;
        }

        /// <summary>
        /// Returns false without sending when disconnected. For a 12-byte packet the translated
        /// array is sent and the caller's array is left as it was; otherwise byte 0 of the caller's
        /// array is overwritten with zero.
        /// </summary>
        public bool SendCommand(byte[] reportPacket)
        {
            if (!IsConnected)
            {
                return false;
            }
            IntPtr hidHandle = Hid.GetDeviceHandle();
            if (reportPacket.Length == ExplicitFormatLength)
            {
                reportPacket = PackageTranslator.FromExplicit12CommandsToOptimized9CommandsFormat(reportPacket);
            }
            reportPacket[0] = 0;
            return Hid.SetReport(hidHandle, reportPacket, reportLength);
        }

        /// <summary>
        /// A failed send returns ELC_UNKNOWN at once; after a sent reset it waits 70 ms and then
        /// polls, so a board that never reports ready is given about 70 + 10 × 70 = 770 ms.
        /// </summary>
        public DeviceStatus SendResetCommand(ResetModifiers resetModifier)
        {
            if (!IsConnected)
            {
                return DeviceStatus.ELC_UNKNOWN;
            }
            var report = new byte[reportLength];
            report[1] = (byte) MCU_Commands.Reset;
            report[2] = (byte) resetModifier ;
            report[3] = 0;
            report[4] = 0;
            bool result = SendCommand(report);
            if (!result)
                return DeviceStatus.ELC_UNKNOWN;
            Thread.Sleep(70);
            return waitForReadyOrTimeout();
        }

        /// <summary>
        /// The loop always polls at least once, so the initial ELC_UPDATING is never returned.
        /// After 10 polls without ELC_READY, the last status seen is returned, for example
        /// ELC_UPDATING when the board is still busy.
        /// </summary>
        private DeviceStatus waitForReadyOrTimeout()
        {
            bool isReady = false;
            int retries = 0;
            DeviceStatus status = DeviceStatus.ELC_UPDATING;
            while (!isReady && retries < 10)
            {
                Thread.Sleep(70);
                status = HIDevice.GetElcStatus();
                isReady = status == DeviceStatus.ELC_READY;
                if (!isReady)
                {
                    retries++;
                }
            }
            if (!isReady)
                return status;
            return DeviceStatus.ELC_READY;
        }

        public bool SendStartCommand(bool overridePowerStatus)
        {
            if (!IsConnected)
            {
                return false;
            }

            var report = new byte[reportLength];
            report[1] = (byte) MCU_Commands.Start;
            // Byte 2 is 1 when overridePowerStatus is true and 0 when it is false.
            report[2] = Convert.ToByte(overridePowerStatus);
            return SendCommand(report);
        }

        public bool SendTimingCommand(int timing)
        {
            if (!IsConnected)
            {
                return false;
            }

            var report = new byte[reportLength];
            report[1] = (byte)MCU_Commands.Timing;
            // The low 16 bits go out high byte first: 300 (0x012C) gives byte 2 = 0x01 and byte 3
            // = 0x2C. Higher bits are dropped.
            report[2] = (byte)((timing & 0xFF00) >> 8);
            report[3] = (byte)timing;
            return SendCommand(report);
        }

        public bool WriteModel(string modelName)
        {
            if (!IsConnected)
            {
                return false;
            }

            byte[] data = new ASCIIEncoding().GetBytes(modelName);
            // The packet count comes from this length. A 10-character name gives 2 packets: the
            // first holds 8 bytes and the second holds 2 bytes followed by zeros.
            byte modelNameSize = (byte) modelName.Length;

            return writeMultiplePackets(DataID.Model, data, modelNameSize);
        }

        /// <summary>
        /// response stays empty on any failure. A successful reply is one report, so at most 8 name
        /// characters come back.
        /// </summary>
        public bool ReadModel(out string response)
        {
            response = "";

            if (!IsConnected)
            {
                return false;
            }

            var cmdPacket = new byte[reportLength];

            // A 0x0A report with a data ID asks the board for that data, and
            // GetAsciiPacketWithRetry then fetches the reply.
            cmdPacket[1] = 0x0A;
            cmdPacket[2] = (byte)DataID.Model;
            IntPtr handle = Hid.GetDeviceHandle();
            byte[] receiveBuf = new byte[reportLength];
            receiveBuf[0] = 0;

            bool result = GetAsciiPacketWithRetry(cmdPacket, receiveBuf, handle);
            if (result)
            {
                response = convertToString(receiveBuf);
            }
            return result;
        }

        /// <summary>
        /// The whole 9-byte buffer is decoded, including the zero report byte; Trim strips NULs
        /// only at the ends, which removes that byte and any zero padding after a short name. Any
        /// exception yields an empty string.
        /// </summary>
        private string convertToString(byte[] data)
        {
            try
            {
                return System.Text.Encoding.ASCII.GetString(data).Trim(new char[] { '\0' });
            }
            catch
            {
            }
            return "";
        }

        public bool GetFirmwareVersion(out int version)
        {
            version = -1;
            if (!IsConnected)
            {
                return false;
            }

            var cmdPacket = new byte[reportLength];            
            // 0x0B has no data ID; the reply's bytes 1 to 8 are read as a decimal number, so
            // "00000123" gives 123.
            cmdPacket[1] = 0x0B;
            IntPtr handle = Hid.GetDeviceHandle();
            byte[] receiveBuf = new byte[reportLength];
            receiveBuf[0] = 0;

            bool result = GetAsciiPacketWithRetry(cmdPacket, receiveBuf, handle);
            if (result)
            {
                string versionStr = System.Text.Encoding.ASCII.GetString(receiveBuf, 1, 8);
                // When parsing fails, TryParse sets version to 0, not -1, and the method returns
                // false.
                result = Int32.TryParse(versionStr, out version);
            }

            return result;
        }

        /// <summary>
        /// Retry packet, because is possible to receive old packets
        /// </summary>
        private bool GetAsciiPacketWithRetry(byte[] commandPacket, byte[] dataPacket, IntPtr handle)
        {
            bool result = false;

            int retryCount = 0;
            // Bytes 1 and 2 are saved because each pass overwrites them with the 0x11 fetch
            // command. They are restored at the top of the loop so every retry resends the
            // original request, which leaves the caller's packet holding 0x11 and 0x00 afterwards.
            byte firstCmd = commandPacket[1], secondCmd = commandPacket[2];
            while (retryCount < 10)
            {
                commandPacket[1] = firstCmd;
                commandPacket[2] = secondCmd;
                result = SendCommand(commandPacket);
                if (!result)
                    break;

                commandPacket[1] = 0x11;
                commandPacket[2] = 0x00;
                result = SendCommand(commandPacket);
                if (!result)
                    break;
                // A failed send or read ends the loop with false at once, without using up the
                // remaining retries.
                result = Hid.GetReport(handle, DeviceSettings.ProductId, dataPacket, reportLength);
                if (!result)
                    break;

                retryCount++;
                // A printable first byte other than space ends the loop with success; a zero byte
                // ends it with failure; any other value sends the command again, at most 10 times,
                // and fails when the tenth reply is still not printable.
                if (dataPacket[1] > 0x20 && dataPacket[1] < 0x7F)
                {
                    break;
                }
                result = false;

                if (dataPacket[1] == 0)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// A single packet of eight zero bytes, framed by 0x08 with the ID and a final 0x09.
        /// </summary>
        public bool ClearVisualization(DataID id)
        {
            if (!IsConnected)
            {
                return false;
            }

            byte[] dataArray = new byte[8];
            return writeMultiplePackets(id, dataArray, 8);
        }

        /// <summary>
        /// The same 0x08 report that writeMultiplePackets sends before each chunk, sent here on its
        /// own.
        /// </summary>
        public bool WriteStart(DataID id)
        {
            if (!IsConnected)
            {
                return false;
            }

            var report = new byte[reportLength];
            report[1] = 0x08;
            report[2] = (byte) id;
            return SendCommand(report);
        }

        /// <summary>
        /// The same 0x09 report that writeMultiplePackets sends after the last chunk.
        /// </summary>
        public bool WriteFinished()
        {
            if (!IsConnected)
            {
                return false;
            }

            var report = new byte[reportLength];
            report[1] = 0x09;
            report[2] = 0x00;
            return SendCommand(report);
        }

        /// <summary>
        /// The packet count is the length rounded up to multiples of 8, with a minimum of 1: 20
        /// gives 2 full packets plus 1, so 3 packets, and 0 still sends one all-zero packet. Each
        /// data report is preceded by a 0x08 report carrying the ID, one 0x09 report ends the
        /// transfer, and the first failed send returns false.
        /// </summary>
        private bool writeMultiplePackets(DataID id, byte[] dataArray, int arrayLength)
        {
            byte[] report = new byte[reportLength];
            

            int arrayPackets;
            if (arrayLength <= 8)
            {
                arrayPackets = 1;
            }
            else
            {
                arrayPackets = arrayLength / 8;
                int fragmentedPacket = arrayLength % 8;
                if (fragmentedPacket > 0)
                {
                    arrayPackets++;
                }
            }

            bool result = true;

            int dataArrayIndex = 0;
            for (; arrayPackets > 0; arrayPackets--)
            {

                // Bytes 1 to 8 are cleared before each report so that nothing from the previous
                // report remains; byte 0 is set by SendCommand.
                Array.Clear(report, 1, report.Length - 1);
                report[1] = 0x08;
                report[2] = (byte)id;
                result = SendCommand(report);
                if (result == false)
                {
                    return result;
                }

                Array.Clear(report, 1, report.Length - 1);
                // Copying stops at the end of the source array, so the last packet is zero-padded:
                // with 20 bytes, the third packet holds 4 data bytes and 4 zeros.
                for (int i = 1; i < report.Length && dataArrayIndex < dataArray.Length ; i++)
                {
                    report[i] = dataArray[dataArrayIndex++];
                }

                result = SendCommand(report);
                if (result == false)
                {
                    return result;
                }
            }

            if (result == false)
            {
                return result;
            }

            Array.Clear(report, 1, report.Length - 1);
            report[1] = 0x09;
            report[2] = 0x00;
            return SendCommand(report);
        }

        /// <summary>
        /// One read with no retries: 0x0A with the ID, then the 0x11 fetch, then GetReport into the
        /// caller's array. If either send fails it returns without reading, so the array keeps its
        /// earlier contents. The GetReport result is not returned.
        /// </summary>
        private void readDataPacket(DataID id, byte[] dataArray)
        {
            byte[] dataPacket = new byte[reportLength];
            dataPacket[1] = 0x0A;
            dataPacket[2] = (byte)id;
            bool result = SendCommand(dataPacket);

            if (!result)
            {
                return;
            }

            IntPtr hidHandle = Hid.GetDeviceHandle();
            dataPacket[1] = 0x11;
            dataPacket[2] = 0x00;
            result = SendCommand(dataPacket);
            if (!result)
            {
                return;
            }
            dataArray[0] = 0;
            Hid.GetReport(hidHandle, DeviceSettings.ProductId, dataArray, reportLength);
        }

        /// <summary>
        /// The flag is cleared in finally, so an exception such as a missing ROM file still ends
        /// the in-progress state that FirmwareUpgraderClass checks.
        /// </summary>
        public bool WriteFirmware(string romFile, bool verify)
        {
            isWritingFirmware = true;
            bool result;
            try
            {
                result = ExecuteWriteFirmware(romFile, verify);
            }
            finally
            {
                isWritingFirmware = false;
            }
            return result;
        }

        private bool ExecuteWriteFirmware(string romFile, bool verify)
        {
            if (!IsConnected)
            {
                return false;
            }
            
            // Polls up to 1000 times, 10 ms apart, so a device that is absent delays the failure
            // by at least about 10 seconds.
            if (!tryFindDevice(DeviceSettings.ProductId))
            {
                return false;
            }

            // The watcher is stopped so that plug events during the reset are not queued for the
            // background thread; it starts again before the USB reboot, or when the write fails.
            if (Watcher != null)
            {
                Watcher.Stop();
            }
            bool result;
            string model;
            try
            {
                HIDevice.OpenElcDevice();
                HIDevice.ConnectDevice();
                result =  HIDevice.IsOpen;
                if (!result)
                {
                    return false;
                }

                // The returned status is not checked; the write goes ahead even if the board never
                // reported ready.
                SendResetCommand(ResetModifiers.CLEAR);
            
                // The model name is read before flashing so it can be written back after the
                // reboot; when the read fails, the empty string is written back.
                ReadModel(out model);

                FileStream fs = File.OpenRead(romFile);
                BinaryReader binreader = new BinaryReader(fs);
                byte[] dataArray = binreader.ReadBytes((int)fs.Length);
                // The entire file is held in memory and its length is cast to int to size the
                // transfer.
                result = writeMultiplePackets(DataID.Firmware, dataArray, (int)fs.Length);

                if (verify)
                {
                    // When verify is set, the method's result becomes the read-back comparison in
                    // place of the write result.
                    result = CompareFirmware(romFile);
                }

                binreader.Close();
                fs.Close();
                if (!result)
                {
                    return false;
                }
            }
            finally
            {
                // Runs on every exit from the try, including the early return when the device did
                // not open.
                if (Watcher != null)
                {
                    Watcher.Start();
                }
            }
            byte[] cmdPacket = new byte[reportLength];
            // 0x0C is sent after the watcher restarts, and its send result is what the method
            // returns; the model rewrite below does not change that result.
            cmdPacket[1] = 0x0C;
            result = SendCommand(cmdPacket);

            HIDevice.CloseElcDevice(Hid.GetDeviceHandle());
            bool writtenModelName = false;

            // Tries up to 100 times, sleeping 100 ms after each try, to reopen the rebooted board
            // with a matching PID, reset it and write the saved name; the loop stops once
            // WriteModel succeeds.
            for (int i = 0; i < 100 && !writtenModelName; i++)
            {
                if (forceOpenELCDevice() != DeviceStatus.ELC_UNKNOWN)
                {
                    SendResetCommand(ResetModifiers.CLEAR);
                    writtenModelName = WriteModel(model);
                }
                Thread.Sleep(100);
            }
            return result;
        }

        private bool tryFindDevice(UInt16 productId)
        {
            bool found = false;
            for (int i = 0; !found && i < 1000; i++)
            {
                // The fixed 0x187C is passed together with the product ID on each lookup.
                found = HIDevice.FindDevice(0x187C, productId);
                if (!found)
                {
                    Thread.Sleep(10);
                }
            }
            return found;
        }


        /// <summary>
        /// Reads the firmware back one 8-byte packet at a time and compares bytes 1 to 8 of each
        /// reply with the file at fileIndex; the last, partial packet compares only the bytes left.
        /// For a 20-byte file, 3 reads compare 8, 8 and 4 bytes. The first mismatch returns false,
        /// and an empty file returns true without any read.
        /// </summary>
        public bool CompareFirmware(string romFile)
        {
            if (!IsConnected)
            {
                return false;
            }

            FileStream fs = File.OpenRead(romFile);
            BinaryReader binreader = new BinaryReader(fs);
            byte[] dataArray = binreader.ReadBytes((int)fs.Length);

            int arrayPackets = (int)fs.Length / 8;
            int fragmentedPacket = (int)fs.Length % 8;

            if (fragmentedPacket > 0)
            {
                arrayPackets++;
            }

            byte[] dataPacket = new byte[reportLength];

            bool result = true;

            int fileIndex = 0;
            for (; arrayPackets > 0; arrayPackets--)
            {
                readDataPacket(DataID.Firmware, dataPacket);
                for (int i = 1; i < dataPacket.Length && (fileIndex + i - 1) < dataArray.Length; i++)
                {
                    if (dataPacket[i] != dataArray[fileIndex + i - 1])
                    {
                        result = false;
                        break;
                    }
                }
                if (!result)
                {
                    break;
                }
                fileIndex += 8;
            }

            binreader.Close();
            fs.Close();
            return result;
        }

        /// <summary>
        /// The consumer thread starts before the handlers are attached, so queued events always
        /// have a reader; each call starts another thread and attaches the handlers again.
        /// </summary>
        public void RegisterForWatcherEvents()
        {
            
            if (Watcher == null)
            {
                return;
            }
            queue.Clear();
            threadDeviceAction = new Thread(this.consumeQueue);
            threadDeviceAction.Start();

            Watcher.DeviceInserted += watcher_DeviceInserted;

            Watcher.DeviceRemoved += watcher_DeviceRemoved;
            Watcher.Start();
        }

        /// <summary>
        /// Runs on the background thread until Dispose clears continueRunning and signals the
        /// event, handling one action per pass.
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
                        case DeviceAction.Disconnected:
                            // Clears the static flags and closes the handle only while still
                            // marked connected, so a repeated removal does nothing.
                            if (IsConnected)
                            {
                                Hid.isConnected = false;
                                HIDevice.CloseElcDevice(Hid.GetDeviceHandle());
                                Hid.isOpen = false;
                            }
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
        /// If the queue lock is not taken within 5 seconds, the insertion is dropped and the
        /// consumer is not woken.
        /// </summary>
        private void watcher_DeviceInserted()
        {
            if (Monitor.TryEnter(queue, 5000))
            {
                queue.Enqueue(DeviceAction.Connected);
                Monitor.Exit(queue);
            }
            else
            {
                return;
            }

            threadDeviceActionWait.Set();
        }


        /// <summary>
        /// If the queue lock is not taken within 5 seconds, the removal is dropped and the consumer
        /// is not woken.
        /// </summary>
        private void watcher_DeviceRemoved()
        {
            if (Monitor.TryEnter(queue, 5000))
            {
                queue.Enqueue(DeviceAction.Disconnected);
                Monitor.Exit(queue);
            }
            else
            {
                return;
            }

            threadDeviceActionWait.Set();
        }

        /// <summary>
        /// Stops watcher events, then sets the wait event so a consumer blocked on an empty queue
        /// wakes, sees continueRunning false and exits.
        /// </summary>
        public void Dispose()
        {
            if (Watcher != null)
            {
                Watcher.Stop();
            }
            continueRunning = false;
            threadDeviceActionWait.Set();
        }

        public List<uint> ReadLedColorDefaults()
        {
            return null;
        }

        /// <summary>
        /// Public entry to the same reconnect that the consumer thread uses on insertion.
        /// </summary>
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
            return true;
        }
    }
}
