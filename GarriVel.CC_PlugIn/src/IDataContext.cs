/*
 * Carries the token string that LoadView checks before it builds a view.
 */
namespace GarriVel.CC_PlugIn
{
    public interface IDataContext
    {
        string Token { get; set; }
    }
}
