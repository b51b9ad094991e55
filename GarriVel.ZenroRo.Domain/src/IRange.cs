namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// A setting whose value is a number from Min to Max in steps of Inc, shown with Units.
    /// </summary>
    public interface IRange : ISetting
    {
        string Units { get; set; }
        int Min { get; set; }
        int Max { get; set; }
        int Inc { get; set; }
    }
}
