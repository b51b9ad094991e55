/*
 * A list of group-mask pairs with a lookup by name that ignores case and returns the first match,
 * or null.
 */
using System;
using System.Collections.Generic;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for GroupMasksCollection.
	/// </summary>
	public class GroupMasksCollection : List<GroupMaskPair>
	{
		public GroupMaskPair this[String name]
		{
			get
			{
				foreach (GroupMaskPair gmp in this)
					if (gmp.GroupName.ToLower() == name.ToLower())
						return gmp;
				return null;
			}
		}
	}
}
