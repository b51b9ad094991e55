using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
	[ExcludeFromCodeCoverage]
	/// <summary>
	///   Manages the profiles contained in the settings storage
	///   provides an interface to the rest of the software
	///   to create, read, delete etc.. profiles in the repository
	/// </summary>
	public class ProfileRepositoryClass : ProfileRepository
	{
		#region Fields

		private const string DefaultProfile = "Default";

		private ObservableCollection<Profile> profiles;
		private Profile activeProfile;

		private Profile currentProfile;

	    #endregion //Fields

		#region Events

		public event EventHandler ExecuteVentingNeeded;

		#endregion //Events

		#region Properties

		public ProfileReader ProfileReader { get; set; }
		public ProfileCreator ProfileCreator { get; set; }
		public ProfileWriter ProfileWriter { get; set; }

		/// <summary>
		///   Gets and Sets the profiles that have been read
		///   the setter is mostly for unit testing purposes
		///   the collection of profiles is populated when the
		///   getter is invoked.
		/// </summary>
		public ObservableCollection<Profile> Profiles
		{
			get
			{
				// The first read is lazy, and it can itself create and save a Default profile when
				// storage is empty.
				if (profiles == null)
				{
					ReadProfiles();
				}
				return profiles;
			}
			set { profiles = value; }
		}

		/// <summary>
		///   Gets and sets the Active Profile
		/// </summary>
		public Profile ActiveProfile
		{
			get
			{
				// While nothing is cached, each get scans Profiles for the stored id and does not
				// cache the result. It returns null if the id matches no profile.
				if (activeProfile == null)
				{
					Guid id = ProfileReader.ActiveProfileId;
					return GetActiveProfile(id);
				}
				return activeProfile;
			}
			set { activeProfile = value; }
		}


		private Profile GetActiveProfile(Guid id)
		{
			Profile profile = null;
			foreach (Profile item in Profiles)
			{
				if (item.Id == id)
				{
					profile = item;
					break;
				}
			}
			return profile;
		}

		/// <summary>
		///   gets and sets the current profile that should be displayed for the GUI
		/// </summary>
		public Profile CurrentProfile
		{
			get
			{
				// With no explicit selection, the GUI shows the active profile.
				if (currentProfile == null)
				{
					currentProfile = ActiveProfile;
				}
				return currentProfile;
			}
			set { currentProfile = value; }
		}

		#endregion //Properties

		#region Methods


		public bool IsManualFanSetting
		{
			get
			{
				return CurrentProfile.FanControlMode == FanMode.MANUAL;
			}
		}

		public void NewProfile(string Name)
		{
			var profile = ProfileCreator.New(Name);
			Profiles.Add(profile);
			CurrentProfile = profile;
		}

		
		public bool ValidateNewProfileName(String name)
		{
			// Names are compared case-insensitively, so "default" is rejected while "Default"
			// exists.
			return name != ""	&& GetProfileNameUsed(name) == null;		
		}

		public void SaveProfile()
		{
			ProfileWriter.Write(Profiles, ActiveProfile, ProfileReader.FilePath);
		}

		public void DeleteCurrentProfile()
		{			
			bool isActive = CurrentProfile == ActiveProfile;
			Profiles.Remove(CurrentProfile);	
			// CurrentProfile becomes null if no profile is named Default. The getter then falls
			// back to ActiveProfile. Deleting the active profile makes the Default active, made anew
			// if there is none.
			CurrentProfile = GetProfileNameUsed(DefaultProfile);
			if (isActive)
				MakeDefaultasActive();
		}

		public void MakeCurrentasActive()
		{		    
			ActiveProfile = CurrentProfile;
		}

        public void RefreshProfiles()
        {
            if (profiles != null)
            {
                // The cached active and current profiles are dropped so that stale instances from
                // the old list are not kept.
                profiles.Clear();
                activeProfile = null;
                currentProfile = null;
            }
            ReadProfiles();
            //we want to clear the selected profile to default it to be active (initial state)
            currentProfile = activeProfile;
        }

		public void ReadProfilesFromDisk()
		{
			ReadProfiles();
		}

		private Profile GetProfileNameUsed(string name)
		{
			Profile profile = null;
			foreach (Profile item in Profiles)
			{
				if (item.Name.ToUpper() == name.ToUpper())
				{
					profile = item;
					break;
				}
			}
			return profile;
		}

		public virtual void ReadProfiles()
		{
			// ProfileReader.Read must not return null, because Count is read at once.
			profiles = ProfileReader.Read();
			if (profiles.Count == 0)
			{
                try
                {
                    // This runs from inside the Profiles getter path, so Profiles is already
                    // assigned here and is not re-read recursively.
                    NewProfile(DefaultProfile);
                    MakeCurrentasActive();
                    ProfileWriter.Write(Profiles, ActiveProfile, ProfileReader.FilePath);
                    // Listeners are asked to push the venting settings of the new Default profile
                    // to the board. Any failure in this block is swallowed, leaving the in-memory
                    // Default in place.
                    if (ExecuteVentingNeeded != null)
                    {
                        ExecuteVentingNeeded(this, EventArgs.Empty);
                    }
                }
                catch
                {
                }
			}
			else
			{				
				Guid id = ProfileReader.ActiveProfileId;
				activeProfile = GetActiveProfile(id);
			}
		}


		public void MakeDefaultasActive()
		{
			Profile profile = GetProfileNameUsed(DefaultProfile);
			if (profile == null)
			{
				// NewProfile also makes the Default the current profile.
				NewProfile(DefaultProfile);
				MakeCurrentasActive();
				return;
			}
			 ActiveProfile = profile;
		}
		#endregion //Methods
	}
}
