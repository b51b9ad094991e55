/*
 * Polls sensor temperatures and fan RPM from the communication service on a timer and keeps the
 * latest valid reading for each. Items register lazily: the first GetSensorTemperature or
 * GetFanValues call for an id reads it once and adds it to the matching dictionary. The timer
 * starts when the first item is added and stops when the last is removed. Each tick reads sensors,
 * then fans, then raises Updated. Start and Stop are reference counted around the communication
 * service.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using GarriVel.MasterIOBoard.Communication;
using PID0x513 = GarriVel.MasterIOBoard.Communication.PID0x513;

namespace GarriVel.ThermalControls.Domain.Classes
{
    public class ThermalMonitorClass : MarshalByRefObject, ThermalMonitor
    {
        #region Fields
        private event EventHandler updated;
        private readonly Dictionary<SensorID, ThermalMonitoringData> sensorTemperatures;
        private readonly Dictionary<FanID, ThermalMonitoringData> rpmFans;
        private Timer timer;
        /// <summary>
        /// Counts Start calls not yet matched by Stop; only the first Start and the last Stop do
        /// any work.
        /// </summary>
        private int referenceCounter;

        /// <summary>
        /// Set while a poll runs, so a timer tick arriving before the previous poll ends is
        /// skipped.
        /// </summary>
        private bool busy;
        /// <summary>
        /// While true, reads return invalid elements instead of calling the hardware, and Updated
        /// is not raised.
        /// </summary>
        private bool s3ModeInProgress;
        #endregion

        #region Public Members

        public event EventHandler Updated
        {
            add { updated += value; }
            remove { updated -= value; }
        }

        public int PollingInterval
        {
            get { return pollingInterval; }
            // Value is in seconds; setting it always recreates the timer, which fires at once and
            // then every value*1000 ms, e.g. 5 gives 5000 ms.
            set
            {
                pollingInterval = value;
                disposeTimer();
                createTimer();
            }
        }

        public CommunicationService CommunicationService { get; set; }

        private int pollingInterval= 1;
        #endregion
        
        #region Public Methods       

        public ThermalMonitorClass()
		{
            sensorTemperatures = new Dictionary<SensorID, ThermalMonitoringData>();
            rpmFans = new Dictionary<FanID, ThermalMonitoringData>();
		}
        
        public void Start()
		{
            referenceCounter++;
            if (referenceCounter != 1)
            {
                return;
            }

            // Created here on the first Start and disposed on the last Stop, so hardware reads
            // need Start to have been called.
            CommunicationService = ObjectFactory.NewCommunicationService();
            
            wakeupIfNeeded();
		}

		public void Stop()
		{
			referenceCounter--;
			if (referenceCounter != 0)
			{
				return;
			}

			disposeTimer();

            CommunicationService.Dispose();
		}
        #endregion

        #region Private Methods
        private void createTimer()
		{
			// Due time 0 makes the first poll run immediately; the period turns the seconds
			// interval into milliseconds.
			timer = new Timer(callBack, null, 0, pollingInterval * 1000);
		}

		private void disposeTimer()
		{
			if (timer == null)
			{
				return;
			}
			timer.Dispose();
			timer = null;
        }

        private void wakeupIfNeeded()
        {
            // Called right after an add, so a total of exactly one means the first item just
            // arrived; e.g. adding a second fan sees 2 and leaves the running timer alone.
            if ((rpmFans.Count + sensorTemperatures.Count) == 1 && timer == null)
            {
                createTimer();
            }
        }

        private void sleepIfNeeded()
        {
            // Removing the last item stops polling; a later add restarts it through
            // wakeupIfNeeded.
            if ((rpmFans.Count + sensorTemperatures.Count) == 0)
            {
                disposeTimer();
            }
        }

        public ThermalElement GetSensorTemperature(SensorID sensorID)
        {
            // The first request for a sensor registers it and reads it once, so callers need no
            // separate subscribe step.
            if (!sensorTemperatures.ContainsKey(sensorID))
            {
                startMonitoringSensor(sensorID);
            }
            
            // If the first read threw, the sensor was not added and an invalid 0.0 element is
            // returned; the next call tries registration again.
            return sensorTemperatures.ContainsKey(sensorID) ? (PID0x513.SensorElement)sensorTemperatures[sensorID].ThermalElement : CreateNullableSensorElement();
        }

        private PID0x513.SensorElement CreateNullableSensorElement()
        {
            return new PID0x513.SensorElement(0.0, false);
        }

        public ThermalElement GetFanValues(FanID fanID)
        {
            if (!rpmFans.ContainsKey(fanID))
            {
                startMonitoringFan(fanID);
            }
            
            return rpmFans.ContainsKey(fanID) ? (PID0x513.FanElement)rpmFans[fanID].ThermalElement : CreateNullableFanElement();
        }

        private PID0x513.FanElement CreateNullableFanElement()
        {
            return new PID0x513.FanElement(0.0, 0, false);
        }

        private void startMonitoringFan(FanID fanID)
        {
            Monitor.Enter(rpmFans);
            try
            {
                // During S3 this yields an invalid element, which is still stored and later
                // replaced by the first valid poll.
                ThermalElement value = readRPMFan(fanID);

                rpmFans.Add(fanID, new ThermalMonitoringData(value));
            }
            catch
            {
            }
            Monitor.Exit(rpmFans);
            
            wakeupIfNeeded();
        }

        private void startMonitoringSensor(SensorID sensorID)
        {
            Monitor.Enter(sensorTemperatures);
            try
            {
                ThermalElement value = readTemperature(sensorID);

                // If the read throws, Add is skipped and the sensor stays unregistered.
                sensorTemperatures.Add(sensorID, new ThermalMonitoringData(value));
            }
            catch
            {
            }
            Monitor.Exit(sensorTemperatures);
            wakeupIfNeeded();
        }

        public void RemoveFan(FanID id)
		{
			if (!rpmFans.ContainsKey(id))
			{
				return;
			}
            Monitor.Enter(rpmFans);
            try
			{
				rpmFans.Remove(id);
			}
			catch {}
            Monitor.Exit(rpmFans);
            sleepIfNeeded();
		}

		public void RemoveSensor(SensorID id)
		{
			if (!sensorTemperatures.ContainsKey(id))
			{
				return;
			}

            Monitor.Enter(sensorTemperatures);
            try
			{
				sensorTemperatures.Remove(id);
			}
			catch {}
            Monitor.Exit(sensorTemperatures);
            sleepIfNeeded();
		}

        private void polling()
        {
            if (busy)
            {
                return;
            }

            busy = true;

            readSensors();

            readFans();

            onUpdated();

            busy = false;
        }

        private void onUpdated()
        {
            if (updated == null || s3ModeInProgress)
            {
                return;
            }
            // Each handler is called separately, so one that throws does not stop the others; the
            // throwing handler is unsubscribed instead.
            foreach (EventHandler eventHandler in updated.GetInvocationList())
            {
                try
                {
                    eventHandler(this, EventArgs.Empty);
                }
                catch
                {
                    updated -= eventHandler;
                }
            }
        }

        private void readFans()
        {
            if (rpmFans == null || rpmFans.Count == 0)
            {
                return;
            }

            // If another thread holds the dictionary for 500 ms, this tick skips fans and keeps
            // their old values.
            if (!Monitor.TryEnter(rpmFans, 500))
            {
                return;
            }

            // A read that throws ends the whole pass; fans after it keep their previous values for
            // this tick.
            try
            {
                PID0x513.FanElement value;
                foreach (FanID fanID in rpmFans.Keys)
                {
                    value = readRPMFan(fanID);
                    // Only valid readings overwrite, so a failed or S3 read keeps the last good
                    // value.
                    if (value.IsValid)
                    {
                        rpmFans[fanID].ThermalElement = value;
                    }
                }
            }
            catch
            {
            }
            Monitor.Exit(rpmFans);
        }

        private void readSensors()
        {
            if (sensorTemperatures == null || sensorTemperatures.Count == 0)
            {
                return;
            }

            if (!Monitor.TryEnter(sensorTemperatures, 500))
            {
                return;
            }
            try
            {
                PID0x513.SensorElement value;
                foreach (SensorID sensor in sensorTemperatures.Keys)
                {
                    value = readTemperature(sensor);

                    if (value.IsValid)
                    {
                        sensorTemperatures[sensor].ThermalElement = value;
                    }
                }
            }
            catch
            { }
            Monitor.Exit(sensorTemperatures);
        }

        private PID0x513.FanElement readRPMFan(FanID fan)
        {
            // During S3 the board is not queried and an invalid element is returned instead.
            if (s3ModeInProgress)
                return CreateNullableFanElement();

            return (PID0x513.FanElement)CommunicationService.GetRPMFan(fan);
        }

        private PID0x513.SensorElement readTemperature(SensorID sensor)
        {
            if (s3ModeInProgress)
                return CreateNullableSensorElement();

            return (PID0x513.SensorElement)CommunicationService.GetSensorTemperature(sensor);
        }
        #endregion

        #region S3 Methods
        public void SuspendMonitoring()
        {
            // Sets the flag checked by every read and by onUpdated; stored readings stay as they
            // were.
            s3ModeInProgress = true;
        }

        public void ResumeMonitoring()
        {
            s3ModeInProgress = false;
        }
        #endregion

        #region CallBack
        void callBack(object stateObject)
        { 
            polling();
        }
        #endregion

        #region Remoting
        public override object InitializeLifetimeService()
        {
            // A null lease keeps this remoted object alive as long as the process, instead of
            // expiring after the default lease time.
            return null;
        }
        #endregion
    }
}
