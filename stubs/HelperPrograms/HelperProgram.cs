// Stand-in for the helper programs the GalraLix controller (002) starts by file name and that no
// part of this suite holds: RemotingServiceController.exe, DoorController.exe (started at the
// controller's start) and the application hook managers GalraLixHook32Mngr.exe and
// GalraLixHook64Mngr.exe (started with the controller's window handle). The build copies this one
// program under each of those names beside the controller. It does none of their work: it notes
// that it was started, as "<file name> <arguments>" appended to "helper-programs" under
// $GARRIVEL_STUB_DIR (default /tmp/garrivel-stubs), and ends.
using System;
using System.IO;
using System.Text;
using System.Threading;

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
            byte[] line = Encoding.UTF8.GetBytes(name + " " + string.Join(" ", args) + Environment.NewLine);
            // Helpers started together share the record: each appends under the file's lock, as
            // Mono's append mode seeks to the end rather than appending atomically.
            using (var record = new FileStream(Path.Combine(dir, "helper-programs"), FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                while (!tryLock(record))
                    Thread.Sleep(10);
                record.Seek(0, SeekOrigin.End);
                record.Write(line, 0, line.Length);
                record.Flush();
                record.Unlock(0, 1);
            }
        }

        private static bool tryLock(FileStream record)
        {
            try
            {
                record.Lock(0, 1);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
