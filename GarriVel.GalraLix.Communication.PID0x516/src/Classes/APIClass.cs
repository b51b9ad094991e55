/*
 * Wraps the shared Hid layer for the 0x516 board. OpenDevice and forceOpenELCDevice connect and
 * open the LED interface, and SendCommand packs selected nibbles of a colour packet into one
 * 9-byte report. WriteStart and WriteFinished swap between the storage and LED interfaces and flip
 * writeMode, which decides how SendCommand sends. Plug events go from the Watcher handlers into a
 * locked queue that a background thread drains, reopening or closing the device.
 * RegisterForWatcherEvents starts that thread and Dispose stops it.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    /// <summary>
    /// Device access for the 0x516 board. Most firmware, model and timing calls are fixed-result
    /// methods; real work is opening the HID interface, sending 9-byte reports and tracking plug
    /// events.
    /// </summary>
    public class APIClass : LightsAPI, IDisposable
    {
        #region Constants
        /// <summary>
        /// Every report built by SendCommand has exactly this size: one report ID byte followed by
        /// eight payload bytes.
        /// </summary>
        private const int REPORT_LENGTH = 9;
        #endregion

        #region Fields
        /// <summary>
        /// Set by WriteStart and cleared by WriteFinished; while it is true, SendCommand uses the
        /// visualization report ID and a feature report instead of an output report.
        /// </summary>
        private bool writeMode = false;
        /// <summary>
        /// Holds plug events for the worker thread; Enqueue and Dequeue run under Monitor on the
        /// queue itself, and the event below wakes the worker when an item arrives.
        /// </summary>
        private readonly Queue<DeviceAction> queue = new Queue<DeviceAction>();
        private readonly AutoResetEvent threadDeviceActionWait = new AutoResetEvent(false);
        private Thread threadDeviceAction;
        /// <summary>
        /// Cleared only by Dispose; the worker loop checks it on each pass and exits once it is
        /// false.
        /// </summary>
        private bool continueRunning = true;
        #endregion

        #region Properties

        public HIDDeviceWatcher Watcher { private get; set; }

        public bool IsConnected { get { return Hid.isConnected; } }

        /// <summary>
        /// Reflects only whether a handle is open, so it can be NotFound while IsConnected is true.
        /// </summary>
        public DeviceStatus Status { get { return Hid.IsOpen ? DeviceStatus.Ok : DeviceStatus.NotFound; } }

        public bool IsWritingFirmware { get { return false; } }
        #endregion

        #region Methods

        public DeviceStatus OpenDevice()
        {
            Boolean isHidDeviceConnected = Hid.IsConnected;

            // Connects only when not already connected, and opens the LED interface only if a
            // connection then exists; the result comes from Hid.IsOpen, not from either call's
            // return.
            if (isHidDeviceConnected == false)
            {
                Hid.ConnectDevice();
                isHidDeviceConnected = Hid.IsConnected;
            }

            if (isHidDeviceConnected == true)
            {
                Hid.FindAfxCapableDeviceInterface(DeviceSettings.ProductId, Hid.PeripheralLedInterface);
            }

            return Hid.IsOpen ? DeviceStatus.Ok : DeviceStatus.NotFound;
        }

        public DeviceStatus SendResetCommand(ResetModifiers resetModifier)
        {
            if (Hid.IsOpen == false)
            {
                return DeviceStatus.NotFound;
            }

            return DeviceStatus.Ok;
        }

        public bool SendCommand(byte[] packet)
        {
            if (IsConnected == false)
            {
                return false;
            }

            // The packet must hold at least 17 bytes because indices 6, 7, 15 and 16 are read; the
            // first pair fills bytes 1 to 4 and the second pair fills bytes 5 to 8 with the same
            // layout.
            Byte[] report_buf = new Byte[REPORT_LENGTH];
            report_buf[0] = writeMode == true ? (Byte)Reports.ReportIDVisualization : (Byte)Reports.ReportIDUSBPackageData;
            // Splits bytes into nibbles: packet[6] = 0xA7 gives report_buf[1] = 0x0A and
            // report_buf[2] = 0x07, while only the high nibble of packet[7] is kept.
            report_buf[1] = (Byte)(packet[6] >> 4);

            report_buf[2] = (Byte)(packet[6] & 0x0F);
            report_buf[3] = (Byte)(packet[7] >> 4);
            report_buf[4] = 100;
            report_buf[5] = (Byte)(packet[15] >> 4);

            report_buf[6] = (Byte)(packet[15] & 0x0F);
            report_buf[7] = (Byte)(packet[16] >> 4);
            report_buf[8] = 100;

            IntPtr deviceHandle = Hid.GetDeviceHandle();

            // Outside write mode the report goes out as an output report; in write mode it goes
            // out as a feature report on the storage interface that WriteStart opened.
            return writeMode == false ? Hid.SendReport(deviceHandle, report_buf, REPORT_LENGTH) : Hid.SendFeatureReport(deviceHandle, report_buf, REPORT_LENGTH);
        }

        public bool SendStartCommand(bool overridePowerStatus)
        {
            return true;
        }

        public bool SendTimingCommand(Int32 timing)
        {
            return true;
        }

        public bool ReadModel(out String response)
        {
            response = "Tanaris";
            return true;
        }

        public bool GetFirmwareVersion(out int version)
        {
            version = 0;
            return true;
        }

        public bool WriteModel(string modelName)
        {
            return true;
        }

        /// <summary>
        /// Sets writeMode before closing the current handle and opening the storage interface; the
        /// result is whether that interface was found.
        /// </summary>
        public bool WriteStart(DataID id)
        {
            writeMode = true;
            closeHidDevice();
            return Hid.FindAfxCapableDeviceInterface(DeviceSettings.ProductId, Hid.PeripheralStorageInterface);
        }

        /// <summary>
        /// Reverses WriteStart by clearing writeMode, closing the storage handle and reopening the
        /// LED interface, so callers pair it with every WriteStart.
        /// </summary>
        public bool WriteFinished()
        {
            writeMode = false;
            closeHidDevice();
            return Hid.FindAfxCapableDeviceInterface(DeviceSettings.ProductId, Hid.PeripheralLedInterface);
        }

        private void closeHidDevice()
        {
            if (Hid.IsOpen == true)
            {
                Hid.CloseDevice(Hid.GetDeviceHandle());
            }
        }

        public bool ClearVisualization(DataID id)
        {
            return true;
        }

        public bool WriteFirmware(String romFile, Boolean percent)
        {
            return true;
        }

        public List<UInt32> ReadLedColorDefaults()
        {
            return null;
        }

        /// <summary>
        /// Unlike OpenDevice, it calls ConnectDevice unconditionally and opens the LED interface
        /// only when the connected device reports product ID 0x516.
        /// </summary>
        private DeviceStatus forceOpenELCDevice()
        {
            Hid.ConnectDevice();
            if ((Hid.IsConnected == true) && (Hid.GetPID() == DeviceSettings.ProductId))
            {
                Hid.FindAfxCapableDeviceInterface(DeviceSettings.ProductId, Hid.PeripheralLedInterface);
            }

            return Hid.IsOpen ? DeviceStatus.Ok : DeviceStatus.NotFound;
        }

        #region FavoriteMethods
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
            return false;
        }

        #endregion
        #region WatcherMethods

        /// <summary>
        /// Nothing starts without a watcher; the worker thread is started before the handlers are
        /// subscribed and Watcher.Start is called, so queued events already have a consumer.
        /// </summary>
        public void RegisterForWatcherEvents()
        {
            if (Watcher == null)
            {
                return;
            }

            queue.Clear();
            threadDeviceAction = new Thread(consumeQueue);
            threadDeviceAction.Start();

            Watcher.DeviceInserted += watcher_DeviceInserted;
            Watcher.DeviceRemoved += watcher_DeviceRemoved;
            Watcher.Start();
        }

        private void consumeQueue()
        {
            while (continueRunning == true)
            {
                if (queue.Count > 0)
                {
                    DeviceAction deviceAction = DeviceAction.None;
                    // If the lock is not obtained within 5 seconds, the action stays None, no case
                    // matches and the loop tries again.
                    if (Monitor.TryEnter(queue, 5000))
                    {
                        deviceAction = queue.Dequeue();
                        Monitor.Exit(queue);
                    }

                    switch (deviceAction)
                    {
                        case DeviceAction.Connected:
                            // Here continue moves on to the next loop pass, so a Connected event
                            // while already connected does nothing.
                            if (IsConnected == true)
                                continue;

                            OpenDevice();
                            break;
                        case DeviceAction.Disconnected:
                            if (IsConnected == false)
                                continue;

                            // Clears both Hid flags around closing the handle, so IsConnected and
                            // Status reflect the removal and a later Connected event goes through
                            // OpenDevice again.
                            Hid.isConnected = false;
                            Hid.CloseDevice(Hid.GetDeviceHandle());
                            Hid.isOpen = false;
                            break;
                    }
                }
                else
                {
                    // The AutoResetEvent blocks the thread until a handler or Dispose sets it; the
                    // loop then rechecks continueRunning and the queue.
                    threadDeviceActionWait.WaitOne();
                }
            }
        }

        /// <summary>
        /// Each handler enqueues under the queue lock and then sets the event; if the lock is not
        /// obtained within 5 seconds, the event is dropped.
        /// </summary>
        private void watcher_DeviceInserted()
        {
            if (Monitor.TryEnter(queue, 5000) == false)
            {
                return;
            }
            queue.Enqueue(DeviceAction.Connected);
            Monitor.Exit(queue);
            threadDeviceActionWait.Set();
        }

        private void watcher_DeviceRemoved()
        {
            if (Monitor.TryEnter(queue, 5000) == false)
            {
                return;
            }
            queue.Enqueue(DeviceAction.Disconnected);
            Monitor.Exit(queue);
            threadDeviceActionWait.Set();
        }

        public void Dispose()
        {
            if (Watcher != null)
            {
                Watcher.Stop();
            }
            // The flag is cleared before Set, so the woken worker sees it and leaves its loop
            // instead of waiting again.
            continueRunning = false;
            threadDeviceActionWait.Set();
        }
        #endregion

        #endregion
    }
}
