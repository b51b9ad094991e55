/*
 * Base WPF UserControl for plug-in views. It keeps the plug-in passed at construction, answers the
 * plug-in's close requests through Close, and raises UnloadingControl when Closing is called.
 */
using System;
using System.Windows.Controls;

namespace GarriVel.CC_PlugIn
{
    public class CommandCenter_UserControl : UserControl
    {
        public delegate void UnloadingEventHandler(CommandCenter_UserControl uc);
        public event UnloadingEventHandler UnloadingControl;

        private ICommandCenterPlugIn _plugIn;
        public ICommandCenterPlugIn PlugIn { get { return _plugIn; } }

        public CommandCenter_UserControl() : base()
        { }

        public CommandCenter_UserControl(ICommandCenterPlugIn plugIn) : this()
        {
            _plugIn = plugIn;
        }

        public virtual bool Close(bool force)
        {
            // Throws unless a derived control overrides it, and
            // CommandCenterPlugIn.CloseActionRequested returns its answer.
            throw new Exception("Notimplemented");
        }

        public void Closing()
        {
            if (UnloadingControl != null)
                UnloadingControl(this);
        }
    }
}
