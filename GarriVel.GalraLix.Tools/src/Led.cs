namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// One LED of a board: its bit number in the board's LED mask and its names.
    /// </summary>
    public class Led
    {
        public string Name { get; private set; }
        public int LedID { get; private set; }
        public string Description { get; private set; }

        public Led(string name, int ledID, string description)
        {
            Name = name;
            LedID = ledID;
            Description = description;
        }
    }
}
