/*
 * Declares a public class with no members.
 */
using GarriVel.Tools;
using GarriVel.Tools.Classes;
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools {
    public class HelperReaders {
    }
}
