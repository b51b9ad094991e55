namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Whether a program runs (by its process name) and starting it.
    /// </summary>
    public interface ProgramsOperations
    {
        string ProgramNameInTaskManager { get; set; }
        string FullPathProgramName { get; set; }
        bool IsProgramRunning();
        void RunProgram();
    }
}
