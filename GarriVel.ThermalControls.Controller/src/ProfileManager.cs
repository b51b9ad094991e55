/*
 * Declares what a profile manager offers: the active profile, a flag for pending thermal work,
 * writable fans, fan lookup by id, thermal execution, and setup and release.
 */
using System.Collections.Generic;
using GarriVel.ThermalControls.Domain.Profiles;
using GarriVel.ThermalControls.ModelResources;
using GarriVel.MasterIOBoard.Communication;
namespace GarriVel.ThermalControls.Controller
{
    public interface ProfileManager
    {
        Profile ActiveProfile { get; }
        bool NeedToRefreshThermal { get; }

        void Init();
        void Refresh();
        List<FanID> GetFansWritable();
        FanData GetFan(string id);
        void Release();
        void ThermalExecute();
        
    }
}
