using System.Windows.Markup;
using GarriVel.CommandCenter.Tools;

using GarriVel.CommandCenter.Properties;

namespace GarriVel.CommandCenter
{
    /// <summary>
    /// Class to represent the UI culture (language suport)
    /// </summary>
    class UICulture
    {
        public UICulture()
        {
        }

        /// <summary>
        /// This changes nothing as written, so lookups use the thread's existing culture.
        /// </summary>
        private void SetUserCurrentCulture()
        {
        }

    }
}
