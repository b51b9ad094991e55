/*
 * Builds the settings model from an XML file loaded into a SettingsDS dataset. readSubGroups reads
 * the file on every call and walks each sub-group row. It gathers that row's settings by its
 * numeric id and its hardware requirements by its guid. A setting becomes a Range if a RangeSpec
 * row points to it, otherwise a Discrete if it has DiscreteValues rows, otherwise a plain Setting.
 * The fields all three share are filled by one helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarriVel.ZenroRo.Domain.impl
{
	/// <summary>
	/// Reads settings data from the DataSet associated with the Application
	/// </summary>
	public class DSSettingsReader : ISettingsReader
    {
    	/// <summary>
    	/// Default path: settings.xml in the folder given by SysInfoAPI.AssemblyPath, kept by the
    	/// parameterless constructor.
    	/// </summary>
    	private readonly String file = SysInfoAPI.AssemblyPath+"\\settings.xml";
    	
    	public DSSettingsReader()
        {
        }
    	
    	/// <summary>
    	/// Overrides the default path; the file is not opened until readSubGroups runs.
    	/// </summary>
    	public DSSettingsReader(String file)
        {
        	this.file = file;
        } 
        
        public IList<ISubGroup> readSubGroups()
        {
        	var ds = new SettingsDS();
        	
        	// ReadXml throws if the file cannot be read; nothing is cached, so each call builds a
        	// fresh set of objects.
        	ds.ReadXml(file);
        	
        	IList<ISubGroup> subGroups = new List<ISubGroup>();
        	
        	foreach (SettingsDS.SubGroupsRow subGroupRow in ds.SubGroups.Rows)
        		subGroups.Add(readSubGroup(subGroupRow, ds));
        	
        	return subGroups;
        }

		/// <summary>
		/// Typed-dataset columns throw when read while null, hence the Is...Null checks that turn a
		/// missing name or description into an empty string.
		/// </summary>
		private ISubGroup readSubGroup(SettingsDS.SubGroupsRow subGroupRow, SettingsDS ds)
		{
			return new SubGroup {
			    				Id = subGroupRow.guid,
			    				Name = subGroupRow.IsnameNull() ? string.Empty : subGroupRow.name,
			    				Description = subGroupRow.IsdescriptionNull() ? string.Empty : subGroupRow.description,
			    				Settings = readSettings(subGroupRow, ds),
			    				HardwareRequirements = readHardwareRequirements(subGroupRow.guid, ds)
						       };
		}

		private List<ISetting> readSettings(SettingsDS.SubGroupsRow subGroupRow, SettingsDS ds)
		{
			var settings = new List<ISetting>();
			
			// Settings link to their sub-group through the integer id column, not the guid, using
			// a DataTable filter expression.
			foreach (SettingsDS.SettingsRow settingRow in ds.Settings.Select("subGroup = " + subGroupRow.id))
				settings.Add(readSetting(settingRow, ds));
			
			return settings;
		}

		private ISetting readSetting(SettingsDS.SettingsRow settingRow, SettingsDS ds)
		{
			// Order matters: a setting that has both a RangeSpec row and discrete values is read
			// as a Range.
			var setting = hasRangeSpec(settingRow, ds)	? readRangeSetting(settingRow, ds)
																	: hasDiscreteValues(settingRow, ds) ? readDiscreteSetting(settingRow, ds)
																																: readSetting(settingRow);
            
			// One non-null personality column is enough to wrap the setting.
			if (hasDefaultsPerPersonality(settingRow))
            	setting = readDefaultsPerPersonality(settingRow, setting);
			
			// Runs after wrapping, so the requirements are set on the object that is returned, the
			// wrapper included.
			setting.HardwareRequirements = readHardwareRequirements(settingRow.guid, ds);
			
			return setting;
		}
		
		private List<IHardwareRequirement> readHardwareRequirements(Guid guid, SettingsDS ds)
		{
			var hardwareRequirements = new List<IHardwareRequirement>();
			
			// Matches on guid, so one table serves both sub-groups and settings; a guid with no
			// rows gives an empty list.
			foreach (SettingsDS.HardwareRequirementsRow hardwareRequirementRow in ds.HardwareRequirements.Select("guid = '" + guid + "'"))
				hardwareRequirements.Add(readHardwareRequirement(hardwareRequirementRow, ds));
			
			return hardwareRequirements;
		}

		private IHardwareRequirement readHardwareRequirement(SettingsDS.HardwareRequirementsRow hardwareRequirementRow, SettingsDS ds)
		{
			return new HardwareRequirement {
																Guid = hardwareRequirementRow.guid,
																WmiQuery = hardwareRequirementRow.wmiQuery,
															  };
		}

		/// <summary>
		/// Each absent column maps to Settings.undefinedIndex, so a wrapper may carry only some of
		/// the six defaults.
		/// </summary>
		private ISetting readDefaultsPerPersonality(SettingsDS.SettingsRow setting, ISetting core)
		{
			return new SettingWithDefaultsPerPersonality(core)
				   {
					   DefaultBalancedACIndex = setting.IsdefaultBalancedACIndexNull()
                                    	                    ? Settings.undefinedIndex
                                    	                    : setting.defaultBalancedACIndex,
					   DefaultBalancedDCIndex = setting.IsdefaultBalancedDCIndexNull()
                                    	                    ? Settings.undefinedIndex
                                    	                    : setting.defaultBalancedDCIndex,
					   DefaultPerformanceACIndex = setting.IsdefaultPerformanceACIndexNull()
                                   		                    ? Settings.undefinedIndex
                                   		                    : setting.defaultPerformanceACIndex,
					   DefaultPerformanceDCIndex = setting.IsdefaultPerformanceDCIndexNull()
                                   		                    ? Settings.undefinedIndex
                                   		                    : setting.defaultPerformanceDCIndex,
					   DefaultPowerSaverACIndex = setting.IsdefaultPowerSaverACIndexNull()
                                    	                    ? Settings.undefinedIndex
                                    	                    : setting.defaultPowerSaverACIndex,
					   DefaultPowerSaverDCIndex = setting.IsdefaultPowerSaverDCIndexNull()
                                    	                    ? Settings.undefinedIndex
                                    	                    : setting.defaultPowerSaverDCIndex
				   };
		}

		private bool hasDefaultsPerPersonality(SettingsDS.SettingsRow setting)
		{
			return !setting.IsdefaultBalancedACIndexNull() ||
				   !setting.IsdefaultBalancedDCIndexNull() ||
				   !setting.IsdefaultPerformanceACIndexNull() ||
				   !setting.IsdefaultPerformanceDCIndexNull() ||
				   !setting.IsdefaultPowerSaverACIndexNull() ||
				   !setting.IsdefaultPowerSaverDCIndexNull();
		}

		private bool hasRangeSpec(SettingsDS.SettingsRow setting, SettingsDS ds)
		{
			// Looks the row up by the setting's id; readRangeSetting repeats the same lookup to
			// read its values.
			return ds.RangeSpec.FindBysetting(setting.id) != null;
		}
		
		private bool hasDiscreteValues(SettingsDS.SettingsRow setting, SettingsDS ds)
		{
			// Only tests for at least one row; readDiscreteSetting runs the same filter again to
			// read them.
			return ds.DiscreteValues.Select("setting = " + setting.id).Length != 0;
		}

		/// <summary>
		/// Fills the fields common to all three kinds; each caller constructs the concrete type
		/// first and then passes it in.
		/// </summary>
		private void readSetting(Setting setting, SettingsDS.SettingsRow settingRow)
		{
	        setting.Id = settingRow.guid;
	        setting.Name = settingRow.IsnameNull() ? String.Empty : settingRow.name;
        	setting.Description = settingRow.IsdescriptionNull() ? String.Empty : settingRow.description;
        	// Visible is true when the column is null, so only an explicit false hides a setting.
        	setting.Visible = settingRow.IsvisibleNull() || settingRow.visible;
        	// A null AC or DC default becomes Settings.undefinedIndex rather than 0.
        	setting.DefaultACIndex = settingRow.IsdefaultACIndexNull() ? Settings.undefinedIndex : settingRow.defaultACIndex;
        	setting.DefaultDCIndex = settingRow.IsdefaultDCIndexNull() ? Settings.undefinedIndex : settingRow.defaultDCIndex;
		}

		private ISetting readRangeSetting(SettingsDS.SettingsRow settingRow, SettingsDS ds)
		{
			var setting = new Range();
			
			readSetting(setting, settingRow);
			
			var rangeSpecRow = ds.RangeSpec.FindBysetting(settingRow.id);
			
	        setting.Units = rangeSpecRow.IsunitsNull() ? String.Empty : rangeSpecRow.units;
			// Each null bound or step falls back to its own undefined constant in Settings, so a
			// range may be only partly given.
			setting.Min = rangeSpecRow.IsminNull() ? Settings.undefinedMin : rangeSpecRow.min;
	        setting.Max = rangeSpecRow.IsmaxNull() ? Settings.undefinedMax : rangeSpecRow.max;
	        setting.Inc = rangeSpecRow.IsincNull() ? Settings.undefinedInc : rangeSpecRow.inc;
				
	        return setting;
		}
		
		private ISetting readDiscreteSetting(SettingsDS.SettingsRow settingRow, SettingsDS ds)
		{
			var setting = new Discrete();
			
			readSetting(setting, settingRow);
			
			// Indices start at 0 and follow the order the filter returns rows; three value rows
			// become 0, 1 and 2.
			var index = 0;
			
			foreach (SettingsDS.DiscreteValuesRow discreteValuesRow in ds.DiscreteValues.Select("setting = " + settingRow.id))
				setting.PossibleValues.Add(new PossibleValue(index++, discreteValuesRow.value));
			
			return setting;
		}

		/// <summary>
		/// Used for a setting with neither a range spec nor discrete values.
		/// </summary>
		private ISetting readSetting(SettingsDS.SettingsRow settingRow)
		{
			var setting = new Setting();
			
			readSetting(setting, settingRow);
			
			return setting;
		}
    }
}
