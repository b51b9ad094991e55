namespace GarriVel.GalraLix.ModelResources
{
    /// <summary>
    /// A model is supported when this assembly holds its device data.
    /// </summary>
    public static class ModelValidator
    {
        public static bool IsSupported(string model)
        {
            return !string.IsNullOrEmpty(model) && typeof(ModelValidator).Assembly.GetManifestResourceInfo(
                string.Format("GarriVel.GalraLix.ModelResources.{0}.Theme.xml", model)) != null;
        }
    }
}
