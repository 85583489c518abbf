/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace WelmeVel.Resources.Images
{
    public class EmbeddedImage
    {
        public EmbeddedImage()
        {
        }
    }
}
