/*
 * Maps a computer model to the resource path of its picture through one shared instance. The
 * model's own image is used only when that resource exists.
 */
namespace GarriVel.ZenroRo.App.Resources
{
    /// <summary>
    /// The picture of the computer model: img/systems/{model}.png, or the default one.
    /// </summary>
    public class ModelSystemImageRepository
    {
        static readonly ModelSystemImageRepository instance = new ModelSystemImageRepository();
        public static ModelSystemImageRepository Instance { get { return instance; } }

        readonly AppResources resources = new AppResourcesClass();

        public string GetModelSystemImagePath(string model)
        {
            string path = AppResourcesClass.ImagesPath + "systems/" + model + ".png";
            // A null or empty model never reaches the resource check. For model "M1" the result is
            // ImagesPath + "systems/M1.png" when ExistsResourceStream finds it, otherwise
            // ImagesPath + "systems/default.png".
            return !string.IsNullOrEmpty(model) && resources.ExistsResourceStream(path) ? path : AppResourcesClass.ImagesPath + "systems/default.png";
        }
    }
}
