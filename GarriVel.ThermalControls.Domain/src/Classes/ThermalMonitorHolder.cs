/*
 * Wraps an optional ThermalMonitor and relays its Updated events to this object's MonitorUpdated
 * subscribers. Because it is a MarshalByRefObject, it can be used across application domain
 * boundaries through a proxy. Most calls check for a missing monitor and return a default instead:
 * 1 for PollingInterval and null for readings. SuspendMonitoring and ResumeMonitoring need
 * ThermalMonitor to be set. InitMonitor subscribes and starts the monitor, and StopMonitor
 * unsubscribes and stops it, so each InitMonitor should be paired with a StopMonitor to avoid a
 * second subscription.
 */
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.Domain.Classes
{
    using System;

    public class ThermalMonitorHolder : MarshalByRefObject
    {
        /// <summary>
        /// True between SuspendMonitoring and ResumeMonitoring; while it is set, updates are not
        /// relayed.
        /// </summary>
        private bool s3ModeInProgress;

        public int PollingInterval
        {
            get
            {
                if (this.ThermalMonitor != null)
                {
                    return this.ThermalMonitor.PollingInterval;
                }
                return 1;
            }
            set
            {
                // Writes only on an actual change, and ignores the value when there is no monitor.
                if (this.ThermalMonitor == null || value == this.ThermalMonitor.PollingInterval)
                {
                    return;
                }
                this.ThermalMonitor.PollingInterval = value;
            }
        }

        public ThermalMonitor ThermalMonitor
        {
            get;
            set;
        }

        public event EventHandler MonitorUpdated;
        public void InitMonitor(int interval)
        {
            if (this.ThermalMonitor == null)
            {
                return;
            }
            this.ThermalMonitor.PollingInterval = interval;
            this.ThermalMonitor.Updated += monitor_Updated;
            this.ThermalMonitor.Start();
        }

        public void StopMonitor()
        {
            if (this.ThermalMonitor == null)
            {
                return;
            }

            this.ThermalMonitor.Updated -= monitor_Updated;
            this.ThermalMonitor.Stop();
        }

        public ThermalElement GetSensorTemperature(SensorID sensor)
        {
            if (this.ThermalMonitor == null)
            {
                return null;
            }
            return this.ThermalMonitor.GetSensorTemperature(sensor);
        }

        public ThermalElement GetFanRPM(FanID fan)
        {
            if (this.ThermalMonitor == null)
            {
                return null;
            }
            return this.ThermalMonitor.GetFanValues(fan);
        }

        public void monitor_Updated(object sender, EventArgs e)
        {

            if (MonitorUpdated == null || s3ModeInProgress)
            {
                return;
            }

            // Each handler is called on its own, so one that throws is unsubscribed without
            // stopping delivery to the rest.
            foreach (EventHandler handler in MonitorUpdated.GetInvocationList())
            {
                // clean up the invocation list to avoid exception once handler's object is gone
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch
                {
                    MonitorUpdated -= handler;
                }
            }
        }

        public void RemoveFan(FanID id)
        {
            if (this.ThermalMonitor == null)
                return;

            this.ThermalMonitor.RemoveFan(id);
        }

        public void RemoveSensor(SensorID id)
        {
            if (this.ThermalMonitor == null)
                return;

            this.ThermalMonitor.RemoveSensor(id);
        }

        /// <summary>
        /// The flag is raised before suspending, so no update that arrives during suspension is
        /// relayed.
        /// </summary>
        public void SuspendMonitoring()
        {
            this.s3ModeInProgress = true;
            this.ThermalMonitor.SuspendMonitoring();
        }

        /// <summary>
        /// The flag is cleared only after the monitor has resumed.
        /// </summary>
        public void ResumeMonitoring()
        {
            this.ThermalMonitor.ResumeMonitoring();
            this.s3ModeInProgress = false;
        }
    }
}
