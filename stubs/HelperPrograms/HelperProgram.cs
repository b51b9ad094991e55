// Stand-in for the helper programs the GalraLix controller (002) starts by file name and that no
// part of this suite holds: RemotingServiceController.exe, DoorController.exe (started at the
// controller's start) and the application hook managers GalraLixHook32Mngr.exe and
// GalraLixHook64Mngr.exe (started with the controller's window handle). The build copies this one
// program under each of those names beside the controller. It does none of their work: it notes
// that it was started, as "<file name> <arguments>" appended to "helper-programs" under
// $GARRIVEL_STUB_DIR (default /tmp/garrivel-stubs), and ends.
using System;
using System.IO;

namespace GarriVel.Stubs.HelperPrograms
{
    internal static class HelperProgram
    {
        private static void Main(string[] args)
        {
            string dir = Environment.GetEnvironmentVariable("GARRIVEL_STUB_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = "/tmp/garrivel-stubs";
            Directory.CreateDirectory(dir);
            string name = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            File.AppendAllText(Path.Combine(dir, "helper-programs"), name + " " + string.Join(" ", args) + Environment.NewLine);
        }
    }
}
