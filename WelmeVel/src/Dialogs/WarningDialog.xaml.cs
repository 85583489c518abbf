/*
 * Builds a warning or info dialog from one of two configuration objects, filling title, body,
 * action-button text and a title image, and reports an Ok result when the action button is
 * clicked. The image-based constructor loads a file image, while the info constructor draws an
 * icon-font glyph and picks the button style from application resources.
 */
namespace WelmeVel.Dialogs
{
    using System;
    using WelmeVel.Core.Helper;
    using WelmeVel.Resources.Fonts;
    using MELTAZA.LANLEBEX.Core.Services.Dialogs;
    using MELTAZA.LANLEBEX.StandardControls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningDialog : CustomDialogBase
    {
        public WarningDialog(InfoWithImageConfiguration configuration)
        {
            this.InitializeComponent();
            this.controlTitleLabel.Text = configuration.Title;
            this.controlBodyLabel.Text = configuration.Body;
            this.controlActionButton.Text = configuration.Action;
            this.controlTitleImage.Source = ImageSource.FromFile(configuration.ImageResource);
            // The image is made visible explicitly here; the other constructor leaves IsVisible at
            // its markup default.
            this.controlTitleImage.IsVisible = true;
        }

        public WarningDialog(InfoDialogConfiguration configuration)
        {
            this.InitializeComponent();
            this.controlTitleLabel.Text = configuration.Title;
            this.controlBodyLabel.Text = configuration.Body;
            // The body text is still assigned even when the label is hidden.
            this.controlBodyLabel.IsVisible = configuration.ShowBodyLabel;
            this.controlActionButton.Text = configuration.Action;

            // Resource lookups throw if the key is missing, and the cast fails if the value is not
            // a Color.
            var imageSource =
                new FontImageSource()
                {
                    FontFamily = "icons",
                    Glyph = TalvoraIcons.Info,
                    Color = (Color)Application.Current.Resources["LifeLongBlue"],
                    Size = 26.0
                };
            this.controlTitleImage.Source = imageSource;

            // True selects AlternateOptionButton, false selects SelectedButton.
            this.controlActionButton.Style = configuration.DefaultActionStyle
                ? (Style)Application.Current.Resources["AlternateOptionButton"]
                : (Style)Application.Current.Resources["SelectedButton"];
        }

        /// <summary>
        /// Handle with action button click
        /// </summary>
        private void ActionButton_OnClicked(object sender, System.EventArgs e)
        {
            // Ok is the only result this dialog reports.
            this.OnDialogResultAvailable(MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult.Ok);
        }
    }
}
