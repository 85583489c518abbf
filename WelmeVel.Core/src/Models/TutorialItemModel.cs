using System.Collections.Generic;
using System.Windows.Input;

namespace WelmeVel.Core.Models
{
    /// <summary>
    /// One page of a tutorial: title, text paragraphs, image and an optional info text.
    /// </summary>
    public class TutorialItemModel
    {
        public TutorialItemModel(string title, List<string> content, string image, string infoText = null, bool infoExists = false)
        {
            Title = title;
            ContentText = content;
            TitleImage = image;
            InfoIconText = infoText;
            InfoIconTextExist = infoExists;
        }

        public string Title { get; set; }

        public List<string> ContentText { get; set; }

        public string TitleImage { get; set; }

        public string InfoIconText { get; set; }

        public bool InfoIconTextExist { get; set; }
    }

    /// <summary>
    /// A tutorial page with a link button.
    /// </summary>
    public class TutorialItemModelWithLink : TutorialItemModel
    {
        public TutorialItemModelWithLink(string title, List<string> content, string image, string linkText, ICommand linkCommand,
            string infoText = null, bool infoExists = false)
            : base(title, content, image, infoText, infoExists)
        {
            LinkButtonText = linkText;
            LinkButtonCommand = linkCommand;
            LinkButtonExist = true;
        }

        public string LinkButtonText { get; set; }

        public ICommand LinkButtonCommand { get; set; }

        public bool LinkButtonExist { get; set; }
    }
}
