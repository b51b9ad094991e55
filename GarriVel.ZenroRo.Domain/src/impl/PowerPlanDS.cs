/*
 * Keeps a record of power plans in the shared application SettingsDS, looked up by guid. Every
 * save or delete accepts the changes and writes the whole dataset to SettingsDS.appDSFile. Saving
 * marks an existing row preferred, or adds a new preferred row with the plan's personality.
 */
using System.Data;

namespace GarriVel.ZenroRo.Domain.impl
{
	public class PowerPlanDS:IPowerPlanDS
	{
		public PowerPlanDS()
		{
			ds = SettingsDS.AppDS;
		}
		
		private SettingsDS ds;
		
		public SettingsDS DS { set { ds = value; } }
		
		public SettingsDS.PlansRow getPlan(IPowerPlan plan) { return getPlan(plan.Id); }
		
		public SettingsDS.PlansRow getPlan(System.Guid guid)
		{
		    DataRow[] plans = ds.Plans.Select("guid = '" + guid + "'");
		    if (plans.Length != 0)
		    	return (SettingsDS.PlansRow)plans[0];
		    return null;
		}
		
		public void addPlan(System.Guid guid, System.Guid personality, bool preferred)
		{
			ds.addPlan(guid,personality,preferred);
		}
		
		private void save()
		{
			ds.AcceptChanges();
			ds.writeXml(SettingsDS.appDSFile);
		}
		
		public void save(IPowerPlan plan)
		{
			var row = getPlan(plan);
			
			if (row == null)
				addPlan(plan.Id,plan.Personality.Id,true);
			else
				row.preferred = true;
			
			save();
		}
		
		public void delete(IPowerPlan plan)
		{
		    var row = getPlan(plan);
		    // The file is written even when no row matched.
		    if (row != null)
		        ds.Plans.RemovePlansRow(row);
		    save();
		}
	}
}
