/*
 * Looks up group hot spots by group name, ignoring case. It returns the first match, or null when
 * none matches; a null name throws.
 */
using System;
using System.Collections.Generic;

namespace GarriVel.GalraLix.Editor
{
	public class GroupHotSpotsCollection : List<GroupHotSpotPair>
	{
		public GroupHotSpotPair this[String name]
		{
			get
			{
				foreach (GroupHotSpotPair ghp in this)
					if (ghp.GroupName.ToLower() == name.ToLower())
						return ghp;
				return null;
			}
		}
	}
}
