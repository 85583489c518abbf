namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
    /// <summary>
    /// Handed to the constructor of the dialog the service shows.
    /// </summary>
    public class InfoDialogConfiguration
    {
        public string Title { get; set; }

        public string Body { get; set; }

        public string Action { get; set; }

        public bool ShowBodyLabel { get; set; }

        public bool DefaultActionStyle { get; set; }

        public double DialogOpacity { get; set; }
    }

    public class ConfirmDialogConfiguration
    {
        public string Title { get; set; }

        public string Body { get; set; }

        public string Action { get; set; }

        public string CancelAction { get; set; }
    }

    public class InfoWithImageConfiguration
    {
        public string Title { get; set; }

        public string Body { get; set; }

        public string Action { get; set; }

        public string CancelAction { get; set; }

        public string ImageResource { get; set; }
    }
}
