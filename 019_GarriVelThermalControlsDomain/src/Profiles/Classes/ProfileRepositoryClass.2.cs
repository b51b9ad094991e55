using GarriVel.ThermalControls.Domain.Profiles.DataSet;

namespace GarriVel.ThermalControls.Domain.Profiles.Classes
{
    public class ProfileRepositoryClass : ProfileRepository
    {
        public ProfileReader ProfileReader { get; set; }
        public ProfileCreator ProfileCreator { get; set; }
        public ProfileWriter ProfileWriter { get; set; }
    }
}
