/*
 * Reports a stealth mode as an int by asking a reader supplied by ObjectFactory, and falls back to
 * 0 whenever that reader throws.
 */
using System;
using GarriVel.CommandCenter.Tools.Classes;

namespace GarriVel.CommandCenter.Tools
{
    public class StealthModeService
    {
        IStealthModeReader stealthModeReader;

        public StealthModeService()
        {
            Init();
        }

        private void Init()
        {
            stealthModeReader = ObjectFactory.NewStealthModeReader();
        }

        public int GetStealthMode()
        {
            // This 0 is returned when the reader throws any exception.
            int mode = 0;
            try
            {
                mode = stealthModeReader.GetStealthMode();
            }
            catch(Exception)
            {
            }

            return mode;
        }

        public int CurrentStealthMode
        {
            get
            {
                // The reader is queried on each access; nothing is cached.
                return GetStealthMode();
            }
        }
    }
}
