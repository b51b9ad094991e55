/*
 * Declares a single sink that log messages are written to.
 */
namespace GarriVel.ZenroRo.Domain
{
    public interface ILog
    {
        void write(string msg);
    }
}
