namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
    public delegate void DialogResultEventHandler(DialogResult result);
}
