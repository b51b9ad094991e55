/*
 * Writes messages to the Windows event log under the AWPowerEvent source in the AWPowerLog log,
 * registering that source first if it does not exist yet.
 */
using System.Diagnostics;

namespace GarriVel.ZenroRo.Domain.impl
{
	public class EventLog:ILog
	{
		private System.Diagnostics.EventLog log;
		
		public EventLog()
		{
			log = new System.Diagnostics.EventLog();
			if (!System.Diagnostics.EventLog.SourceExists("AWPowerEvent"))
				System.Diagnostics.EventLog.CreateEventSource("AWPowerEvent","AWPowerLog");
			log.Source = "AWPowerEvent";
			log.Log = "AWPowerLog";
		}
		
		public void write(string msg)
		{
			log.WriteEntry(msg);
		}
	}
}
