/*
 * Returns 1 when BiosSupportAPI reports an illuminated keyboard and 0 otherwise. BiosSupportAPI
 * must be set first.
 */
using GarriVel.Tools;
using GarriVel.Tools.CCBiosSupport.COM;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class WMIGalraLixKeyBoardReader : GalraLixKeyBoardReader
    {
        public BiosSupportAPI BiosSupportAPI { get; set; }

        public int GetKeyBoardValue()
        {
            return this.BiosSupportAPI.HasIluminatedKeyboard() ? 1 : 0;
        }
    }
}
