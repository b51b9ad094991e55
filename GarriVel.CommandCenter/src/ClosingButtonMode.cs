/*
 * Chooses whether the close button shuts the whole window (AllApp) or only the selected plug-in
 * (SApp).
 */
namespace GarriVel.CommandCenter
{
    public enum ClosingButtonMode
    {
        AllApp = 0,
        SApp = 1,
    }
}
