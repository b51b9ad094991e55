/*
 * Presents a list of plans as one plan so that edits apply to all of them. A reference plan
 * supplies the AC and DC values that are shown. At construction its dirty changes are copied to
 * every other plan, so all of them start from the same pending edits. Value updates, update,
 * cancel, restore and the Com setter are forwarded to each plan, while the identity members return
 * fixed values and Id is always Guid.Empty.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GarriVel.ZenroRo.COM;
using GarriVel.ZenroRo.Domain.Properties;

namespace GarriVel.ZenroRo.Domain.impl {
	public class PowerPlanComposite : IPowerPlan {
		readonly List<IPowerPlan> plans;
		public List<IPowerPlan> Plans { get { return this.plans; } }

		readonly IPowerPlan reference;

		/// <summary>
		/// Plans that are the same object as reference are skipped by reference when copying; every
		/// other plan receives reference's dirty values.
		/// </summary>
		public PowerPlanComposite(List<IPowerPlan> plans, IPowerPlan reference) {
			this.plans = plans;
			this.reference = reference;
			foreach (IPowerPlan plan in plans)
				if (plan != this.reference)
					this.reference.copyDirtyTo(plan);
		}

		public Guid Id { get { return Guid.Empty; } }
		public Personality Personality { get { return null; } set { return; } }

		public Dictionary<Guid, int> ACValues {get { return reference.ACValues; }}
		public Dictionary<Guid, int> DCValues { get { return reference.DCValues; } }

		string name = string.Format("< {0} >", Resources.All);
		public string Name { get { return this.name; } set { this.name = value; } }

		public string Description { get { return "Actions will apply to every plan"; } set { return; } }
		public bool Active { get { return false; } set { return; } }
		public bool Default { get { return false; } }
		public bool Disposable { get { return false; } }
		/// <summary>
		/// Dirty as soon as any member plan is dirty; an empty list gives false.
		/// </summary>
		public bool IsDirty { get { foreach (IPowerPlan plan in plans) if (plan.IsDirty) return true; return false; } }
		
		/// <summary>
		/// The value is first compared with the reference plan's, so a value the reference already
		/// holds is not pushed even when other plans differ. Otherwise this returns true if at
		/// least one plan reports a change. The dictionary indexer throws if key is missing from
		/// the reference's ACValues.
		/// </summary>
		public bool updateACValue(Guid key, int value) {
			if (this.ACValues[key] == value)
				return false;

			bool updated = false;
			foreach (IPowerPlan plan in this.plans)
				updated |= plan.updateACValue(key, value);
			return updated;
		}

		public bool updateDCValue(Guid key, int value) {
			if (this.DCValues[key] == value)
				return false;

			bool updated = false;
			foreach (IPowerPlan plan in this.plans)
				updated |= plan.updateDCValue(key, value);
			return updated;
		}

		public void update() { foreach (IPowerPlan plan in this.plans) plan.update(); }
		public void cancel() { foreach (IPowerPlan plan in this.plans) plan.cancel(); }
		public void restore() { foreach (IPowerPlan plan in this.plans) plan.restore(); }
		public void restoreSetting(ISetting setting) { foreach (IPowerPlan plan in this.plans) plan.restoreSetting(setting); }

        public GarriVel.ZenroRo.COM.IPowerProf Com { set { foreach (IPowerPlan plan in this.plans) plan.Com = value; } }

		public void copyTo(IPowerPlan plan) {
			throw new NotImplementedException("copyTo not implemented");
		}

		public void copyDirtyTo(IPowerPlan plan) {
			throw new NotImplementedException("copyDirtyTo not implemented");
		}

		/// <summary>
		/// Equality goes by Id, so this composite equals any IPowerPlan whose Id is Guid.Empty.
		/// </summary>
		public override bool Equals(object obj) {
			if (! (obj is IPowerPlan))
				return false;
			return (obj as IPowerPlan).Id.Equals(this.Id);
		}

		public override int GetHashCode() {
			return this.Id.GetHashCode();
		}
	}
}
