/*
 * Captures the operating system's major version number once at construction and exposes it
 * read-only.
 */
using System;

namespace GarriVel.Tools
{
    public class OSInformer
    {
        private int current_Version;

        public OSInformer()
        {
            current_Version = Environment.OSVersion.Version.Major;
        }

        public int CurrentVersion
        {
            get  { return current_Version; } 
        }
    }
}
