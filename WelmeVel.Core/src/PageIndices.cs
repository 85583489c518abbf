namespace WelmeVel.Core
{
    /// <summary>
    /// Page keys, used by name (nameof) where the navigation service takes a key.
    /// </summary>
    public enum PageIndices
    {
        DevicesPage
    }

    /// <summary>
    /// Dialog keys, used by name (nameof) where the dialog service takes a key.
    /// </summary>
    public enum ViewIndices
    {
        GenericInfoDialog
    }
}
