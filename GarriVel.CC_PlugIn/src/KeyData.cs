/*
 * IDataContext that GetToken returns; the token is set in the constructor and stays writable, and
 * ParentWindow stays null unless it is assigned.
 */
using System.Windows;

namespace GarriVel.CC_PlugIn
{
    public class KeyData : IDataContext
    { 
        public string Token
        {
            get;
            set;
        }
        public Window ParentWindow
        {
            get;
            set;
        }
        public KeyData(string value)
        {
            Token = value;
        }
    }
}
