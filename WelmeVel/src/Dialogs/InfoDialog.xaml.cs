/*
 * A Xamarin.Forms dialog that shows a title, body text and one or two buttons. Each of the four
 * constructors fills the XAML-defined controls from a different input and decides which parts are
 * visible. The two click handlers report Ok or Cancel through the base class's
 * OnDialogResultAvailable.
 */
using WelmeVel.Core.Helper;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoDialog : CustomDialogBase
    {
        public InfoDialog(string title, string body, string action)
        {
            // InitializeComponent builds the controls from the XAML, so it must run before any
            // control field is used; every constructor calls it first.
            InitializeComponent();

            controlTitleLabel.Text = title;
            controlBodyLabel.Text = body;
            controlActionButton.Text = action;
            controlBodyLabel.IsVisible = true;
            controlTitleImage.IsVisible = false;
            controlCancelActionButton.IsVisible = false;
        }

        public InfoDialog(InfoDialogConfiguration configuration)
        {
            InitializeComponent();

            controlTitleLabel.Text = configuration.Title;
            controlBodyLabel.Text = configuration.Body;
            controlActionButton.Text = configuration.Action;
            controlBodyLabel.IsVisible = configuration.ShowBodyLabel;
            controlTitleImage.IsVisible = false;
            controlCancelActionButton.IsVisible = false;

            // True picks the "SelectedButton" application resource style and false picks
            // "AlternateOptionButton"; if either key is missing, the indexer throws.
            controlActionButton.Style = configuration.DefaultActionStyle ? (Style)Application.Current.Resources["SelectedButton"] : (Style)Application.Current.Resources["AlternateOptionButton"];
            controlBackgroundBoxView.Opacity = configuration.DialogOpacity;
        }

        /// <summary>
        /// Body label and cancel button visibility are left unset here, so both keep whatever the
        /// XAML defines.
        /// </summary>
        public InfoDialog(ConfirmDialogConfiguration configuration)
        {
            InitializeComponent();

            controlTitleLabel.Text = configuration.Title;
            controlBodyLabel.Text = configuration.Body;
            controlActionButton.Text = configuration.Action;
            controlCancelActionButton.Text = configuration.CancelAction;
            controlTitleImage.IsVisible = false;
        }

        public InfoDialog(InfoWithImageConfiguration configuration)
        {
            InitializeComponent();

            controlTitleLabel.Text = configuration.Title;
            controlBodyLabel.Text = configuration.Body;
            controlActionButton.Text = configuration.Action;
            controlCancelActionButton.Text = configuration.CancelAction;
            controlTitleImage.Source = ImageSource.FromFile(configuration.ImageResource);
            // The cancel button is hidden only when CancelAction is null; an empty string still
            // shows it.
            controlCancelActionButton.IsVisible = configuration.CancelAction != null;
            controlTitleImage.IsVisible = true;
        }

        private void ActionButton_OnClicked(object sender, EventArgs e)
        {
            // The main action button always reports Ok.
            OnDialogResultAvailable(MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult.Ok);
        }

        private void CancelActionButton_OnClicked(object sender, EventArgs e)
        {
            // The cancel button always reports Cancel.
            OnDialogResultAvailable(MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult.Cancel);
        }
    }
}
