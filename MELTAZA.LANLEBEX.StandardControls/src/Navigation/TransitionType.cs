namespace MELTAZA.LANLEBEX.StandardControls.Navigation
{
    /// <summary>
    /// How a page that is not a root page is shown.
    /// </summary>
    public enum TransitionType
    {
        Push,
        ModalPush,
        SlideFromRight,
        Swipe,
        SwitchToRoot
    }
}
