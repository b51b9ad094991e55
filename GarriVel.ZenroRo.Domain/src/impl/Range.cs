namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// A value is valid from Min to Max, both included.
    /// </summary>
    public class Range : Setting, IRange
    {
        public string Units { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public int Inc { get; set; }

        bool inRange(int value) { return value >= Min && value <= Max; }

        protected override bool validate() { return validateAC() && validateDC(); }
        protected override bool validateAC() { return inRange(CurrentACIndex); }
        protected override bool validateDC() { return inRange(CurrentDCIndex); }
    }
}
