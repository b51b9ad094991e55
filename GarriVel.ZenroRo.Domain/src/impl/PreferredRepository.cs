/*
 * Splits power plans into preferred and additional lists and keeps the registry in step through
 * IPreferredAPI. addAll must run first: it fetches the registered preferred guids and sorts the
 * given plans by whether their id is among them. add makes a plan the preferred one for its
 * personality and demotes the current one. remove drops a plan and, if it was preferred, promotes
 * the first additional plan of the same personality.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.ZenroRo.Domain.impl
{
    public class PreferredRepository : IPreferredRepository
    {
        private readonly List<IPowerPlan> preferredPlans = new List<IPowerPlan>();
        private readonly List<IPowerPlan> additionalPlans = new List<IPowerPlan>();
        private IPreferredAPI api;

        public IPreferredAPI API { set { api = value; } }

        public List<IPowerPlan> PreferredPlans { get { return preferredPlans; } }
        public List<IPowerPlan> AdditionalPlans { get { return additionalPlans; } }

        public void addAll(List<IPowerPlan> plans)
        {
            // Only the guid values are used, not which personality each one is stored under.
            var preferredPlansByPersonality = api.getAll();
            
            preferredPlans.Clear();
            additionalPlans.Clear();
            
            foreach (IPowerPlan plan in plans)
                if (preferredPlansByPersonality.ContainsValue(plan.Id))
                    preferredPlans.Add(plan);
                else
                    additionalPlans.Add(plan);
        }

        private IPowerPlan preferredPlanForPersonality(Personality personality)
        {
            foreach (IPowerPlan plan in preferredPlans)
                if (plan.Personality == personality)
                    return plan;
            return null;
        }
        
        private void moveToAdditional(IPowerPlan preferred) 
        {
        	additionalPlans.Add(preferred);
            preferredPlans.Remove(preferred);
        }
        
		private void addToPreferred(IPowerPlan preferred) 
        {
            // Writes the personality's new preferred plan to the registry, then records it in
            // memory.
            api.update(preferred.Personality.Id,preferred.Id);
			preferredPlans.Add(preferred); 			         
        }

        public void add(IPowerPlan preferred)
        {
            var current = preferredPlanForPersonality(preferred.Personality);
            // Reference comparison: adding the current preferred plan again changes nothing and
            // writes nothing.
            if (current == preferred)
                return;
            if (current != null) 
            	moveToAdditional(current);
            // Removing from additionalPlans does nothing when the plan is not listed, so a plan
            // that is in neither list can be added too.
            moveToPreferred(preferred);
        }
        
        private void moveToPreferred(IPowerPlan additional)
        {
            additionalPlans.Remove(additional);
            addToPreferred(additional);
        }

        private IPowerPlan firstAdditionalFor(Personality personality)
        {
            foreach (IPowerPlan plan in additionalPlans)
                if (plan.Personality == personality)
                    return plan;
            return null;
        }

        /// <summary>
        /// When a preferred plan goes away, the first additional plan of the same personality takes
        /// its place, if there is one.
        /// </summary>
        private void removeFromPreferred(IPowerPlan deleted)
        {        	
        	preferredPlans.Remove(deleted);
        	var replacement = firstAdditionalFor(deleted.Personality);
        	// A promotion also rewrites the registry for that personality; with no replacement, no
        	// registry write happens.
        	if (replacement != null)
        		moveToPreferred(replacement);
        }

        public void remove(IPowerPlan deleted)
        {
        	if (preferredPlans.Contains(deleted))
        		{ removeFromPreferred(deleted); return ; }
        	// A plan that is not preferred is just dropped from the list, with no registry change.
        	additionalPlans.Remove(deleted);
        }
    }
}
