/*
 * Lists the image kinds, plus a contract that builds an image name from a kind and a model,
 * optionally with a colour and a path format.
 */
namespace GarriVel.CommandCenter.Tools
{
    public enum ImageType
    {
        Background,
        System,
        Touchpad,
    }

    public interface ImageNameFormatter
    {
        string ToString(ImageType imageType, string model);

        string ToString(ImageType imageType, string model, string pathFormat);

        string ToString(ImageType imageType, string model, string color, string pathFormat);
    }
}
