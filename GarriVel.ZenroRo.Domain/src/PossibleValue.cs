using GarriVel.ZenroRo.Domain.impl;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// This corresponds to possible values of a discrete setting, for example, if 
    /// a setting were to allow a user to set his or her monitor resolution to 
    /// 1280x1024 or 1024x768 or 800x600.  Each of these represents one 
    /// PossibleValue.  The Setting would be discrete.  For a range setting
    /// each valid entry is not stored explicitly there.  Currently, Ranges only
    /// have a minimum value, a maximum value, and a setting for stepping
    /// as the user's arrow keys or the ticks on the side a slider are used.
    /// Note, though two entries might look the same, for each PossibleValue
    /// object returned from Setting.PossibleValues, Index may be used, which
    /// returns the index at which the value may be found in the PossibleValues collection
    /// </summary>
    public class PossibleValue
    {
        private string name;
        private int index;
        
        /// <summary>
        /// The index is the position of this value within its setting's PossibleValues.
        /// DSSettingsReader assigns it in row order.
        /// </summary>
        public PossibleValue(int index, string name)
        {
            this.name = name;
            this.index = index;
        }
        
        /// <summary>
        /// Two values with the same Name differ only by Index, so callers should pick by Index
        /// rather than by Name.
        /// </summary>
        public int Index {
        	get { return index; }
            set { index = value; }
        }
        
        public string Name {
            get { return name; }
            set { this.name = value; }
        }
        
        /// <summary>
        /// Helpful if binding to a ComboBox and choosing
        /// to use the ToString() method of this class
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
