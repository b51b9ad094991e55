using System.Windows.Threading;

namespace GarriVel.Tools
{
    /// <summary>
    /// Lets the WPF dispatcher process every pending message before the caller goes on.
    /// </summary>
    public class DoEventsService
    {
        public void Do()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(delegate(object f)
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
