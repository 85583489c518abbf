namespace MELTAZA.LANLEBEX.StandardControls.Droid
{
    /// <summary>
    /// Android side of the StandardControls library, called by the Android head after Forms.Init. Its
    /// controls are plain Xamarin.Forms views with no Android renderers, so there is nothing to register.
    /// </summary>
    public static class Main
    {
        public static void Init()
        {
        }
    }
}
