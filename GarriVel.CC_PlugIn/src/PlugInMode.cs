/*
 * IPlugInMode whose name and value are fixed in the constructor; private setters mean no caller
 * outside the class can change them afterwards.
 */
namespace GarriVel.CC_PlugIn
{
    public class PlugInMode : IPlugInMode
    {
        public string ValueName
        {
            get;
            private set;
        }
        public int Value
        {
            get;
            private set;
        }
        public PlugInMode(string Name, int Val)
        {
            Value = Val;
            ValueName = Name;
        }
    }
}
