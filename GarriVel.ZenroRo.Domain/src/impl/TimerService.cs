/*
 * Runs a callback periodically on a System.Threading.Timer. The timer's presence is the running
 * state, so repeated start or stop calls do nothing.
 */
using System.Threading;

namespace GarriVel.ZenroRo.Domain.impl {
	public class TimerService : IService {
		Timer timer;

		readonly TimerCallback onTime;
		readonly int period;

		public TimerService(TimerCallback onTime, int period) {
			this.onTime = onTime;
			this.period = period;
		}

		public void start() {
			if (this.isRunning)
				return;

			// A due time of 0 fires the first callback at once, and then every period
			// milliseconds.
			this.timer = new Timer(this.onTime, null, 0, this.period);
		}

		public void stop() {
			if (!this.isRunning)
				return;

			this.timer.Dispose();
			this.timer = null;
		}

		public bool isRunning { get { return this.timer != null; } }
	}
}
