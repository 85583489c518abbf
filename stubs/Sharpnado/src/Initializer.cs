// Stand-in for Sharpnado.Shades: shadows are drawn by the platform renderers, which have nothing to set up here.
namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool debugLogEnable = false)
        {
        }
    }
}
