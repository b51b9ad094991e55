/*
 * Checks whether the controller program is running and starts it. Both calls go to a
 * ProgramsOperationsClass built once from ApplicationSettings.ControllerFullName.
 */
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using System.IO;

namespace GarriVel.GalraLix.Editor.Classes
{
    public class ControllerOperationsClass : ControllerOperations
    {
        #region Private fields
        private readonly ProgramsOperations operations;
        #endregion

        public ControllerOperationsClass()
        {
            // The process name to look for is the executable's file name without extension:
            // "C:\app\Ctl.exe" gives "Ctl". The full path is used to launch it.
            operations = new ProgramsOperationsClass() 
                        { 
                            ProgramNameInTaskManager = Path.GetFileNameWithoutExtension(GalraLix.Tools.ApplicationSettings.ControllerFullName), 
                            FullPathProgramName = GalraLix.Tools.ApplicationSettings.ControllerFullName 
                        };
        }

        public bool IsControllerRunning()
        {
            return operations.IsProgramRunning();
        }
        
        public void RunController()
        {
            operations.RunProgram();
        }
    }
}
