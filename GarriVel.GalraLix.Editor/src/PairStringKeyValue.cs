/*
 * Holds a string key and a string value. Only the constructor sets them, and the properties are
 * read-only, so a pair never changes after it is created.
 */
namespace GarriVel.GalraLix.Editor
{
    public class PairStringKeyValue
    {
        public string Key
        {
            get { return _key; }
        }

        public string Value
        {
            get { return _value; }
        }

        //private data
        private string _key   = "";
        private string _value = "";

        public PairStringKeyValue(string key, string value)
        {
            _key   = key;
            _value = value;
        }
    }
}
