/*
 * Holds GUID strings for COM registration; BiosSupportAPIClass uses CLASSIDCCBiosSupport as its
 * class GUID.
 */
namespace GarriVel.Tools.CCBiosSupport.COM
{
    public class Settings
    {
        public const string APPIDCCBiosSupportCom = "C1FE851B-77FB-4c55-B33D-30E02FD2CA2D";
        public const string IIDCCBiosSupport = "C1FE851B-AAAA-4c55-B33D-30E02FD2CA2D";
        public const string CLASSIDCCBiosSupport = "C1FE851B-BBBB-4c55-B33D-30E02FD2CA2D";
    }
}
