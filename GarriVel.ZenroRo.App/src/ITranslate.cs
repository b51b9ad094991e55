namespace GarriVel.ZenroRo.App
{
    /// <summary>
    /// Sets the view's texts from the resources of the current culture.
    /// </summary>
    public interface ITranslate
    {
        void translate();
    }
}
