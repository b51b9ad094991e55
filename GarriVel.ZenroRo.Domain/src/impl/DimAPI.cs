/*
 * Lowers a monitor's brightness through a WMI wrapper and later restores it, while tracking
 * whether the display is currently dimmed. The brightness object is fetched from the wrapper on
 * first use and then cached. dim and shine each return early when the display is already in their
 * target state. Each one changes the state only after its brightness call returns without
 * throwing.
 */
namespace GarriVel.ZenroRo.Domain.impl
{
    public class DimAPI : IDimAPI
    {
        private enum Status
        {
            normal = 0,
            dimmed = 1
        };

        private Status status;

        /// <summary>
        /// Defaults to a new WmiAPI. The WmiAPI setter can replace it, but that only matters until
        /// the brightness object has been cached.
        /// </summary>
        private IWmiAPI api;

        private int dimValue;

        private int dimMin;

        private int dimMax;

        private IWmiMonitorBrightness monitorBrightness;

        public IWmiAPI WmiAPI
        {
            set { api = value; }
        }

        public DimAPI()
        {
            api = new WmiAPI();
        }

        public bool hasDimmed
        {
            get { return status == Status.dimmed; }
        }

        public bool isNormal
        {
            get { return status == Status.normal; }
        }

        public int DimValue
        {
            get { return dimValue; }
            set { dimValue = value; }
        }

        public int DimMin
        {
            get { return dimMin; }
            set { dimMin = value; }
        }

        public int DimMax
        {
            get { return dimMax; }
            set { dimMax = value; }
        }

        /// <summary>
        /// Inverts the dim amount to get the level passed to setBrightness: DimValue 3 gives 7, and
        /// DimValue 0 gives 10.
        /// </summary>
        public int BrightnessLevel
        {
            get { return 10-dimValue; }
        }

        private IWmiMonitorBrightness MonitorBrightness
        {
            // A null result is not cached, so every access repeats the lookup until an instance is
            // found.
            get { return monitorBrightness ?? (monitorBrightness = api.getInstanceOfMonitorBrightness()); }
        }

        public bool canDim()
        {
            return !(MonitorBrightness == null);
        }

        public void dim()
        {
            if (hasDimmed)
            {
                return;
            }

            // If setBrightness throws, status stays normal and the next dim call tries again.
            try
            {
                MonitorBrightness.setBrightness(BrightnessLevel);
                status = Status.dimmed;
            }
            catch
            {
            }
        }

        public void shine()
        {
            // status starts as normal, so calling shine before any successful dim does nothing.
            if (isNormal)
            {
                return;
            }

            try
            {
                MonitorBrightness.restoreBrightness();
                status = Status.normal;
            }
            catch
            {
            }
        }
    }
}
