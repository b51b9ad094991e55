/*
 * Checks for and starts one external program. ProgramNameInTaskManager is matched by
 * Process.GetProcessesByName, which takes the process name without a path or ".exe".
 * FullPathProgramName is passed unchanged to Process.Start.
 */
using System.Diagnostics;

namespace GarriVel.GalraLix.Editor.Classes
{
    public class ProgramsOperationsClass : ProgramsOperations
    {
        public string ProgramNameInTaskManager { get; set; }
        public string FullPathProgramName { get; set; }

        public bool IsProgramRunning()
        {
            return Process.GetProcessesByName(ProgramNameInTaskManager).Length > 0;
        }

        public void RunProgram()
        {
            Process.Start(FullPathProgramName);
        }
    }
}
