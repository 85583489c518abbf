using System.Collections.Generic;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Content of the "GenericInfoDialog": a title, text blocks and the two button texts.
    /// </summary>
    public class GenericInfoDialogViewModel
    {
        public string PageTitle { get; set; }

        public List<string> TextBlocks { get; set; } = new List<string>();

        public string OkButtonText { get; set; }

        public string CancelButtonText { get; set; }
    }
}
