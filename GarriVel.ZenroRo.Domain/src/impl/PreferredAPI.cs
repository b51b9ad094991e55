/*
 * Reads and writes, under HKEY_LOCAL_MACHINE, the registry values that map each personality guid
 * to its preferred plan guid. There is one string value per personality, named by that
 * personality's guid.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace GarriVel.ZenroRo.Domain.impl
{
	public class PreferredAPI:IPreferredAPI
	{
		/// <summary>
		/// In a process with 8-byte pointers the path goes through Wow6432Node.
		/// </summary>
		private readonly string root = String.Format("{0}{1}{2}", 
		                                             @"SOFTWARE\",
		                                             (IntPtr.Size == 8 ? @"Wow6432Node\" : ""), 
		                                             @"Microsoft\Windows\CurrentVersion\Applets\SysTray\BattMeter\Flyout");

        public Dictionary<Guid,Guid> getAll()
        {
        	var preferences = new Dictionary<Guid,Guid>();
        	
        	var key = Registry.LocalMachine.OpenSubKey(root);
        	
        	// Each personality in Personality.Personalities needs a value here that parses as a
        	// guid.
        	foreach (Guid personality in Personality.Personalities.Values)
        		preferences.Add(personality,new Guid(key.GetValue(personality.ToString()).ToString()));
        	
			return preferences;
		}
        
        public void update(Guid personality, Guid preferredPlan)
        {
            var key = Registry.LocalMachine.OpenSubKey(root,true);
            key.SetValue(personality.ToString(), 
                         preferredPlan.ToString(), 
                         RegistryValueKind.ExpandString);
        }
	}
}
