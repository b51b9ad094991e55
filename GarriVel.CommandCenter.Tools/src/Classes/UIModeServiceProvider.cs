/*
 * A static front for UI mode checks, backed by one provider that ObjectFactory builds when the
 * class is initialized. Both properties read that provider's cached Mode.
 */
namespace GarriVel.CommandCenter.Tools.Classes
{
    public static class UIModeServiceProvider
    {
        public static bool IsFullMode
        {
            get
            {
                return uiModeProvider.Mode == UIMode.Full;
            }
        }
        public static bool IsLiteMode
        {
            get
            {
                return uiModeProvider.Mode == UIMode.Lite;
            }
        }
        private static readonly UIModeProvider uiModeProvider = ObjectFactory.NewUIModeProvider();
    }
}
