/*
 * Decides on each timer tick whether to dim or restore the display, based on how long the user has
 * been idle. The timer drives onTime, which calls process. process compares the seconds since the
 * last input with TimeExpected and forwards to the dim API, whose state guards make repeated ticks
 * harmless. IO, Api and Timer have no defaults, so all three must be set before start or process.
 */
namespace GarriVel.ZenroRo.Domain.impl
{
    public class DimController : IDimController
    {
        private IInputController io;

        private IDimAPI api;

        private IService timer;

        private int timeExpected;

        public IInputController IO
        {
            set { io = value; }
        }

        public IDimAPI Api
        {
            get { return api; }
            set { api = value; }
        }

        public IService Timer
        {
            set { timer = value; }
        }

        public int TimeExpected
        {
            get { return timeExpected; }
            set { timeExpected = value; }
        }

        /// <summary>
        /// Passes straight through to the dim API, so Api must be assigned first.
        /// </summary>
        public int DimValue
        {
            get { return api.DimValue; }
            set { api.DimValue = value; }
        }

        public bool isRunning
        {
            get { return timer.isRunning; }
        }

        /// <summary>
        /// The timer starts only when a brightness instance is available, whereas stop forwards
        /// unconditionally.
        /// </summary>
        public void start()
        {
            if (CanDim)
            {
                timer.start();
            }
        }

        public void stop()
        {
            timer.stop();
        }

        public bool CanDim
        {
            get { return api.canDim(); }
        }

        public bool hasDimmed
        {
            get { return api.hasDimmed; }
        }

        public bool isNormal
        {
            get { return api.isNormal; }
        }

        private bool shouldDim
        {
            get
            {
                // With TimeExpected 60, 75 idle seconds dims the display and 59 seconds restores
                // it.
                return io.getSecondsSinceLastUserInput() >= timeExpected;
            }
        }

        public void onTime(object state)
        {
            process();
        }

        public void process()
        {
            if (shouldDim)
            {
                api.dim();
                return;
            }

            api.shine();
        }
    }
}
