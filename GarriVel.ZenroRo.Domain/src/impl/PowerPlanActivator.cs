/*
 * Tracks which power plan is active and keeps each plan's Active flag in step. activate sets the
 * scheme through the API, and selectActiveFrom looks for the plan whose Id matches the scheme the
 * API reports. Both then hand over to switchFor, which marks the new plan and unmarks the previous
 * one. API must be set before either call.
 */
using System;
using System.Collections.Generic;
using GarriVel.ZenroRo.COM;

namespace GarriVel.ZenroRo.Domain.impl {
	public class PowerPlanActivator : IPowerPlanActivator {
		IPowerProf api;
		public IPowerProf API { set { this.api = value; } }

		static readonly object activation = new object();

		IPowerPlan activePlan;
		public IPowerPlan ActivePlan { get { return this.activePlan; } }

		IPowerPlan getActiveFrom(IEnumerable<IPowerPlan> plans) {
			Guid activeSchemeGUID = api.PowerGetActiveScheme();
			foreach (IPowerPlan plan in plans)
				if (plan.Id == activeSchemeGUID)
					return plan;
			// Reached when none of the given plans carries the active scheme's Id, including when
			// the list is empty.
			throw new Exception("could not find active plan");
		}

		public void activate(IPowerPlan newPlan) {
			api.PowerSetActiveScheme(newPlan.Id);
			switchFor(newPlan);
		}

		public void selectActiveFrom(List<IPowerPlan> plans) {
			IPowerPlan active = getActiveFrom(plans);
			switchFor(active);
		}

		void switchFor(IPowerPlan newPlan) {
			// This is a reference comparison, so selecting the plan that is already active changes
			// nothing.
			if (activePlan == newPlan)
				return;
			lock (activation) {
				newPlan.Active = true;
				if (activePlan != null)
					activePlan.Active = false;
				activePlan = newPlan;
			}
		}
	}
}
