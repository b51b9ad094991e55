/*
 * A message box that can also be given release notes, used to ask whether to install an update.
 */
using GarriVel.Tools;
using System.Collections.Generic;

namespace GarriVel.CommandCenter.Tools
{
    public interface IUpdateView : IMsgBox
    {
        IList<string> ReleaseNotes { set; }        
    }
}
