using System.Threading;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// A system-wide event known by name, shared by the lighting programs (the editor tells the
    /// controller of a new active theme, the tester asks it to let go of the boards, the
    /// controller drives the application hook).
    /// </summary>
    public class NamedEvent
    {
        private readonly EventWaitHandle handle;

        public NamedEvent(string name, bool manualReset, bool initialState)
        {
            handle = new EventWaitHandle(initialState, manualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset, name);
        }

        public WaitHandle WaitHandle
        {
            get { return handle; }
        }

        public bool Set()
        {
            return handle.Set();
        }

        public bool Reset()
        {
            return handle.Reset();
        }

        public bool Wait(int milliseconds)
        {
            return handle.WaitOne(milliseconds);
        }

        public void Close()
        {
            handle.Close();
        }
    }
}
