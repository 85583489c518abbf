namespace MELTAZA.LANLEBEX.StandardControls.Droid
{
    /// <summary>
    /// Called by the Android head after Forms.Init, so the library is loaded before its XAML types are used.
    /// </summary>
    public static class Main
    {
        public static void Init()
        {
        }
    }
}
