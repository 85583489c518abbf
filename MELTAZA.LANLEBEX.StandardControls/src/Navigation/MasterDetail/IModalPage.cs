namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    /// <summary>
    /// A page that the navigation service always shows modally.
    /// </summary>
    public interface IModalPage
    {
    }
}
