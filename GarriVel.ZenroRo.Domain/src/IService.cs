/*
 * Declares a service that can be started and stopped and reports whether it is running.
 */
namespace GarriVel.ZenroRo.Domain
{
    public interface IService
    {
        void start();
        void stop();
        bool isRunning { get; }
    }
}
