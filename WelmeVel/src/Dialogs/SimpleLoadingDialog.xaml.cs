/*
 * Builds a loading dialog that shows the given loading text and shows the hint label only when
 * hint text is non-empty; the second constructor also tints the background grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    public partial class SimpleLoadingDialog : CustomDialogBase
    {
        public SimpleLoadingDialog(string loadingText, string hintText) : base()
        {
            // InitializeComponent must run first, because the named controls used below are only
            // assigned by it.
            InitializeComponent();

            controlLoadingTextLabel.Text = loadingText;

            // A null or empty hint hides the label.
            controlHintTextLabel.IsVisible = !string.IsNullOrEmpty(hintText);
            controlHintTextLabel.Text = hintText;
        }

        public SimpleLoadingDialog(string loadingText, string hintText, Color backgroundColor) : base()
        {
            InitializeComponent();

            controlLoadingTextLabel.Text = loadingText;

            controlHintTextLabel.IsVisible = !string.IsNullOrEmpty(hintText);
            controlHintTextLabel.Text = hintText;

            controlBackgroundGrid.BackgroundColor = backgroundColor;
        }
    }
}
