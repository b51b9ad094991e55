/*
 * Creates the single ProfileService on first access and calls Init on it before handing it out;
 * later calls return the same initialised instance.
 */
using GarriVel.ThermalControls.Domain.Classes;

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
    public class ProfileServiceFactory
    {
        static ProfileService profileService;
        public static ProfileService ProfileService
        {
            get
            {
                if (profileService == null)
                {
                    profileService = new ProfileServiceClass();
                    profileService.Init();
                }
                return profileService;
            }
        }
    }
}
