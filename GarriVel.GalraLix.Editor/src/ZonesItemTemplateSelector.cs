/*
 * Chooses a zone item's template. For a ZoneView, it finds the enclosing ZoneControl and returns
 * its PlayPowerStatusDataTemplate resource when the zone has a pseudo action, or
 * ActionColorDataTemplate otherwise. Any other item gets null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for ZonesItemTemplateSelector.
	/// </summary>
	public class ZonesItemTemplateSelector : DataTemplateSelector
	{
		public override System.Windows.DataTemplate SelectTemplate(Object item, DependencyObject container)
		{
			Object result = null;

			if (item != null && item is ZoneView)
			{
				ZoneControl zoneControl = (ZoneControl)Utils.GetAncestor(container, typeof(ZoneControl), 1);
				Zone zone = ((ZoneView) item).Zone;

				if (zone.HasPseudoAction())
					result = zoneControl.FindResource("PlayPowerStatusDataTemplate");
				else
					result = zoneControl.FindResource("ActionColorDataTemplate");
			}

			return result as DataTemplate;
		}
	}
}
