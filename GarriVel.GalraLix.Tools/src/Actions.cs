using System.Collections.ObjectModel;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// A zone's action sequence, in play order.
    /// </summary>
    public class Actions : ObservableCollection<Action>
    {
        public void ReCalculateFramesTimes(int tempo)
        {
            foreach (var action in this)
                action.ReCalculateFrameTime(tempo);
        }
    }
}
