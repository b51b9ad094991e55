/*
 * Coordinates a profile repository and a profile processor to load, validate and apply fan and
 * thermal profiles. Init must run first: it initializes the processor, reads profiles from disk,
 * removes or replaces any profile the processor rejects, applies venting for the active profile,
 * and then applies thermals only when the repository reports a manual fan setting. Both public
 * fields must be assigned before Init, because every member dereferences them. The repository owns
 * the profile list and the active profile, and this class only reads or edits them through it.
 */
using GarriVel.ThermalControls.Domain.Profiles;
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Tools.Classes;
using GarriVel.Tools;
using GarriVel.ThermalControls.ModelResources;
using GarriVel.Tools.Classes;
using System.ServiceProcess;
using Microsoft.Win32;
using GarriVel.ThermalControls.Tools;
using GarriVel.CommandCenter.Tools;
using GarriVel.CommandCenter.Tools.Classes;

namespace GarriVel.ThermalControls.Controller.Classes
{
    class ProfileManagerClass :ProfileManager
    {
        // ProfileRepository
        public ProfileRepository ProfileRepository;
        public ProfileProcessor ProfileProcessor;
        
        public Profile ActiveProfile 
        { 
            get { return ProfileRepository.ActiveProfile; } 
           
        }

        public bool NeedToRefreshThermal
        {
            get { return ProfileRepository.IsManualFanSetting; }
        }

        //Methods
        public void Init()
        {
            ProfileProcessor.Init();
            ProfileRepository.ReadProfilesFromDisk();
            CheckAllProfiles();
            ProfileProcessor.ExecuteVenting(ActiveProfile);
            if (NeedToRefreshThermal)
                ThermalExecute();
        }

        /// <summary>
        /// Keeps the index unchanged after a removal, because removing shifts later profiles down
        /// into the same slot. Example with three profiles where the second fails: i=0 passes and
        /// becomes 1; the profile at 1 is removed, count drops to 2, and i=1 now checks the former
        /// third profile.
        /// </summary>
        private void CheckAllProfiles()
        {
            bool saved = false;
            int count = ProfileRepository.Profiles.Count;
            
            for (int i = 0; i < count;)
            {
                Profile profile = ProfileRepository.Profiles[i];
                if (!ProfileProcessor.Verified(profile))
                {
                    // Checked before removal, since afterwards the active reference points at a
                    // profile that is gone.
                    bool isActive = (profile == ProfileRepository.ActiveProfile);
                    if (profile.IsDefault)//profile is invalid, but it is the default profile
                    {
                        RemoveProfile(profile);
                        count--;
                        // A rejected default profile is replaced with a fresh one named "Default",
                        // and if it was active the repository switches to its current profile.
                        CreateDefaultProfile();
                        if (isActive)
                            ProfileRepository.MakeCurrentasActive();//force to reset to Current
                        saved = true;
                        continue;
                    }
                    else//the profile does not make sense, wipe it
                    {
                        RemoveProfile(profile);
                        count--;
                        // A rejected ordinary profile is dropped without replacement; if it was
                        // active, the default becomes active.
                        if (isActive)
                            ProfileRepository.MakeDefaultasActive();
                        saved = true;
                        continue;
                    }


                }
                //this profile is verified
                i++;
            }//for

            // Changes are written once at the end, and only if at least one profile was removed.
            if (saved)
                ProfileRepository.SaveProfile();


        }

        private void CreateDefaultProfile()
        {
            ProfileRepository.NewProfile("Default");
        }

        private void RemoveProfile(Profile profile)
        {
            ProfileRepository.Profiles.Remove(profile);
        }

        public void Release()
        {
            ProfileProcessor.Release();
        }

        public void ThermalExecute()
        {
            ProfileProcessor.ExecuteThermals(ActiveProfile);
        }

        // ProfileManager

        public void Refresh()
        {
            ProfileRepository.RefreshProfiles();
            // Unlike Init, this always applies thermals after reloading, whatever the fan setting.
            ProfileProcessor.ExecuteThermals(ActiveProfile);
        }

        public List<FanID> GetFansWritable()
        {
            List<FanID> fanIDs = new List<FanID>();
            // Reduces the active profile's writable fans to their IDs, in the same order.
            foreach (FanData fan in ActiveProfile.GetFansWritable())
            {
                fanIDs.Add(fan.FanID);
            }

            return fanIDs;
        }

        public FanData GetFan(string id)
        {
            return ActiveProfile.GetFan(id);
        }
    }
}
