namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// A visualization of the loaded theme together with the product ID of the board it is for.
    /// </summary>
    public class VisualizationItem
    {
        public ThemeDataset.VisualizationsRow Row { get; private set; }
        public string PID { get; private set; }

        public VisualizationItem(ThemeDataset.VisualizationsRow row, string pid)
        {
            Row = row;
            PID = pid;
        }

        public VisualizationType Type
        {
            get { return (VisualizationType)Row.VisualizationTypeID; }
        }

        public string ApplicationName
        {
            get { return Row.IsApplicationNameNull() ? "" : Row.ApplicationName; }
        }

        /// <summary>
        /// The board's memory slot for this kind of visualization (0: kept in no slot).
        /// </summary>
        public int Token
        {
            get { return Row.VisualizationTypesRow == null ? 0 : Row.VisualizationTypesRow.Token; }
        }
    }
}
