using System;
using System.IO;

namespace GarriVel.Tests
{
    /// <summary>Fresh folders for the stand-ins' state, one per test.</summary>
    public static class TestPaths
    {
        public static string NewStubDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "garrivel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
