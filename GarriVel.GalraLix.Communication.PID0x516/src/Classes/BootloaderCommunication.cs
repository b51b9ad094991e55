/*
 * Declares an internal class with no members, so it has no behaviour.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    class BootloaderCommunication
    {
    }
}
