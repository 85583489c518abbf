/*
 * Code-behind for a settings page: each slider drag-end handler executes a matching command on the
 * bound SettingsViewModel, passing no parameter.
 */
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfRangeSlider.XForms;

namespace WelmeVel.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : BasicView
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes null, so the command must take the new value from a view-model property the
        /// slider is bound to; if the BindingContext is not a SettingsViewModel or the command is
        /// null, nothing runs.
        /// </summary>
        private void GripperSpeedDragCompleted(object sender, DragThumbEventArgs e)
        {
            (BindingContext as SettingsViewModel)?.SetGripperSpeedCommand?.Execute(null);
        }

        /// <summary>
        /// Follows the same null-guarded pattern as the handler above, for the rotator speed
        /// command.
        /// </summary>
        private void RotatorSpeedDragCompleted(object sender, DragThumbEventArgs e)
        {
            (BindingContext as SettingsViewModel)?.SetRotatorSpeedCommand?.Execute(null);
        }

        private void SetMajorityVotingDragCompleted(object sender, DragThumbEventArgs e)
        {
            (BindingContext as SettingsViewModel)?.SetMajorityVotingCommand?.Execute(null);
        }

        private void SetNoiseRecognitionLimitDragCompleted(object sender, DragThumbEventArgs e)
        {
            (BindingContext as SettingsViewModel)?.SetNoiseRecognitionLimitCommand?.Execute(null);
        }

        /// <summary>
        /// Follows the same pattern, for the minimum contraction command.
        /// </summary>
        private void SetMinContractionDragCompleted(object sender, DragThumbEventArgs e)
        {
            (BindingContext as SettingsViewModel)?.SetMinContractionCommand?.Execute(null);
        }
    }
}
