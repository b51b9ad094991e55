/*
 * Looks up group paths by group name, ignoring case. It returns the first match, or null when none
 * matches; a null name throws.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.GalraLix.Editor
{
	public class GroupPathsCollection : List<GroupPathsPair>
	{
		public GroupPathsPair this[String name]
		{
			get
			{
				foreach (GroupPathsPair gpp in this)
					if (gpp.GroupName.ToLower() == name.ToLower())
						return gpp;
				return null;
			}
		}
	}
}
