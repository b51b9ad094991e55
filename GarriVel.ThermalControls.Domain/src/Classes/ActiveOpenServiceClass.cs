/*
 * Exposes the PC model of an assigned ProfileService; ProfileService must be set before PCModel is
 * read, because the getter dereferences it.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.ThermalControls.Domain.Profiles;
using GarriVel.ThermalControls.Tools;

namespace GarriVel.ThermalControls.Domain.Classes
{
    class ActiveOpenServiceClass : ActiveOpenService
    {
        public ProfileService ProfileService { get; set; }
        public string PCModel
        {
            get
            {
                return ProfileService.Model;
            }
        }
    }
}
