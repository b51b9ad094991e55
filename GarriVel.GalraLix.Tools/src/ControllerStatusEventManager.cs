namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Lets another program (the tester) switch the controller's lighting off while it uses the
    /// boards, and on again afterwards; the controller's EventManager waits on these events.
    /// </summary>
    public class ControllerStatusEventManager
    {
        public const string DisableController = "GALRALIX_CONTROLLER_DISABLE";
        public const string EnableController = "GALRALIX_CONTROLLER_ENABLE";

        public void Disable()
        {
            new NamedEvent(DisableController, false, false).Set();
        }

        public void Enable()
        {
            new NamedEvent(EnableController, false, false).Set();
        }
    }
}
