/*
 * IPlugInParameter that holds a command-line option and its value, each set once in the
 * constructor; neither is checked, so either may be null.
 */
namespace GarriVel.CC_PlugIn
{
    public class PlugInParameter : GarriVel.CC_PlugIn.IPlugInParameter
    {
        public string CmdLineOption { get; private set; }
        public string Value { get; private set; }

        public PlugInParameter(string cmdlineOpt, string optionvalue)
        {
            CmdLineOption = cmdlineOpt;
            Value = optionvalue;
        }
    }
}
