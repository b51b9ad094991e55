using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Domain.Classes;
using GarriVel.ThermalControls.ModelResources;
using GarriVel.ThermalControls.Tools.Classes;
using Core = GarriVel.ThermalControls.Communication.Core;
using FanAttributes = GarriVel.ThermalControls.ModelResources.FanAttribute;

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
	[ExcludeFromCodeCoverage]
	/// <summary>
	///   Processes profiles by making direct communication calls
	///   to the CommunicationService which is explicitly instantiated
	///   in this class.
	///   Serves as the implementation of the ProfileProcessor interface
	/// </summary>
	internal class ProfileProcessorClass : ProfileProcessor
	{
		#region Fields

		public CommunicationService CommunicationService;
		public ThermalMonitorHolder ThermalMonitorHolder;

		/// <summary>
		/// Fans under curve control in MANUAL mode. Every access goes through FanCurveListLock
		/// because the monitor event fires on another thread while profiles are applied.
		/// </summary>
		private readonly List<FanData> FanCurveList;
		private readonly object FanCurveListLock = new object();

		#endregion //Fields

		#region Constructors and Instantiation

		/// <summary>
		///   The CommunicationService field is instantiated
		///   by this constructor by calling the ObjectFactory.NewCommunicationService() method
		/// </summary>
		public ProfileProcessorClass()
		{
			CommunicationService = ObjectFactory.NewCommunicationService();
			ThermalMonitorHolder = ObjectFactory.NewThermalMonitorHolder();
			ThermalMonitorHolder.MonitorUpdated += FanCurveMonitor_Updated;

			FanCurveList = new List<FanData>();
		}

		public void Init()
		{
			SettingsRegistryDataReader reader = new SettingsRegistryDataReader();
			ThermalMonitorHolder.InitMonitor(reader.Read().PollingInterval);
		}

		public void Release()
		{
			ThermalMonitorHolder.StopMonitor();
		}

		#endregion //Constructors and Instantiation

		#region Methods

		/// <summary>
		///   used to handle venting profile processing.
		///   Performs communication for venting profile
		/// </summary>
		/// <param name = "profile">the profile to be handled</param>
		public void ExecuteVenting(Profile profile)
		{
			CommunicationService.SetActiveVentingFixedPosition(profile.ActiveVentingFixedPosition);
			CommunicationService.SetActiveVentingUseFanSpeed(profile.ActiveVentingUseFanSpeed);
			CommunicationService.SetActiveVentingPowerOnBehavior(profile.ActiveVentingPowerOnBehavior);
		}

		/// <summary>
		///   used to handle thermal profile processing.
		///   Performs communication for thermal profile
		/// </summary>
		/// <param name = "profile">the profile to be handled</param>
		public void ExecuteThermals(Profile profile)
		{
			// Leaving MANUAL for any other mode must stop curve tracking, or the monitor handler
			// would keep overriding the board's own fan control.
			if (profile.FanControlMode != FanMode.MANUAL)
			{
				CleanFanList();
			}

			CommunicationService.SetFanControlMode(profile.FanControlMode);

			if (profile.FanControlMode == FanMode.MANUAL)
			{				
				UpdateFanSetting(profile);
			}
				
		}

		private void UpdateFanSetting(Profile profile)
		{
			// Clearing first keeps fans from a previous profile, or from this one applied twice,
			// from being tracked more than once.
			CleanFanList();
			foreach (FanData fanData in profile.Fans)
			{
				// Fans without USER_CONTROLLABLE are left alone.
				if (fanData.FanAttributes.HasFlag(FanAttributes.USER_CONTROLLABLE))
				{
					if (fanData.FanSpeedSettings.FanSpeedMode == FanSpeedMode.FIXED_RPM)
					{
						CommunicationService.SetFixedFanSpeed(fanData.FanID, fanData.FanSpeedSettings.DefaultFixedRPMPerc);
					}
					else
					{
						MonitoringFanUseCurveSetting(fanData);
					}
					
				}
			}
		}

		private void CleanFanList()
		{
			Monitor.Enter(FanCurveListLock);
			try
			{
				foreach (FanData item in FanCurveList)
				{
					// Each curve fan's sensor is removed from the monitor before the list is
					// emptied, so the monitor stops polling sensors nobody uses. AttachedToSensor
					// is read with .Value, so a curve fan is expected to have a sensor.
					ThermalMonitorHolder.RemoveSensor(item.AttachedToSensor.Value);
				}			
			}
			catch
			{
				
			}
			FanCurveList.Clear();
			// Exit sits after the try block, so the lock is released only because the empty catch
			// swallows every exception.
			Monitor.Exit(FanCurveListLock);
		}

		private void FanCurveMonitor_Updated(object sender, EventArgs e)
		{
            // The 500 ms wait keeps a monitor tick from blocking for long while a profile is being
            // applied; the tick is skipped and the next one catches up.
            if (!Monitor.TryEnter(FanCurveListLock, 500))
            {
                return;
            }
			try 
			{
				foreach (FanData item in FanCurveList)
				{
					UpdateFanSpeed(item);
				}
			}
			catch
			{
			}
			Monitor.Exit(FanCurveListLock);
		}

		private void MonitoringFanUseCurveSetting(FanData Fan)
		{
			Monitor.Enter(FanCurveListLock);
			try
			{
				FanCurveList.Add(Fan);	
				// The speed is applied at once rather than waiting for the next monitor tick.
				UpdateFanSpeed(Fan);
			}
			catch
			{
				
			}
			Monitor.Exit(FanCurveListLock);
		}
		
		private void UpdateFanSpeed(FanData Fan)
		{
			ThermalElement temperature = ThermalMonitorHolder.GetSensorTemperature(Fan.AttachedToSensor.Value);
            // An invalid reading leaves the fan at its last commanded speed.
            if (temperature.IsValid)
            {
			var InitialPoint = new Point(Fan.FanSpeedSettings.InitialTemp,
											Fan.FanSpeedSettings.InitialRPMPerc);
			var MiddlePoint = new Point(Fan.FanSpeedSettings.MiddleTemp,
										 Fan.FanSpeedSettings.MiddleRPMPerc);
			var LastPoint = new Point(Fan.FanSpeedSettings.FinalTemp,
										 Fan.FanSpeedSettings.FinalRPMPerc);
			// The three (temperature, percent) points define the curve. The result is truncated,
			// not rounded, so 47.9 is sent as 47.
			var SpeedRPMPerc =  FanCurveEvaluator.EvaluateFromTemperatureInCelsio(InitialPoint, MiddlePoint, LastPoint, temperature.GetValue());
			CommunicationService.SetFixedFanSpeed(Fan.FanID, (int)SpeedRPMPerc);
            }	
		}
		
		/// <summary>
		///   Compares the current thermal configuration against
		///   the supplied profile's settings
		/// </summary>
		/// <param name = "profile">The profile whose settings are to be compared</param>
		/// <returns>a boolean value indicating whether or not the 2 match or not</returns>
		public bool Verified(Profile profile)
		{
			// An unknown board configuration never verifies, even against a profile string that
			// parses to the same value.
			return CommunicationService.ThermalConfiguration != ThermalConfiguration.ECR_UNKNOWN
				&& CommunicationService.ThermalConfiguration == ThermalConfigurationParser(profile.Configuration);
		}

		/// <summary>
		///   Parses a string based version of a ThermalConfiguration
		///   into a ThermalConfiguration Bitmask
		///   <remarks>
		///     The string is a space separated concatenation of all the individual configuration values.
		///   </remarks>
		/// </summary>
		/// <param name = "configuration">the configuration string to be parsed</param>
		/// <returns>a ThermalConfiguration bitmask of the supplied</returns>
		private ThermalConfiguration ThermalConfigurationParser(String configuration)
		{
			//turn off all the flags
			byte configBitmask = 0x00;
			//declare a char array containing a space
			char[] splitter = {' '};
			//split the string into an array of strings
			String[] configStringArray = configuration.Split(splitter);
			//iterate through the array one at a time
			foreach (String s in configStringArray)
			{
				//try to parse the string into an enum and bitmask it into
				//the ThermalConfiguration
				try
				{
					// Names are matched case-insensitively and OR-ed together. For example, "a B"
					// yields the flags of A | B.
					configBitmask |= (byte) Enum.Parse(typeof (ThermalConfiguration), s, true);
				}
				catch //if there is an error turn on the device not available flag (default safe case)
				{
					// Any unparsable token, including an empty one produced by a double space,
					// marks the configuration as ALL_DEVICE_UNAVAILABLE.
					configBitmask |= (byte)ThermalConfiguration.ALL_DEVICE_UNAVAILABLE; 
				}
			}
			//return the ThermalConfiguration representation of the string
			return (ThermalConfiguration) configBitmask;
		}

		#endregion //Methods
	}
}
