/*
 * Builds the template for recording items: each item becomes a RecordingView whose BeBionic flag,
 * hand side and motion classes are bound by name to its binding context.
 */
using WelmeVel.Controls;
using BrivaNex;
using Xamarin.Forms;

namespace WelmeVel.Views.UserCalibrationOverview
{
    public partial class UserCalibrationOverviewView : BasicView
	{
        private static DataTemplate CreateRecordingTemplate()
        {
            // The factory makes a new view each time it runs, so items share no view.
            return new DataTemplate(() =>
            {
                var recordingView = new RecordingView();
                recordingView.SetBinding(RecordingView.IsBeBionicProperty, new Binding("IsBeBionic"));
                recordingView.SetBinding(RecordingView.IsRightHandProperty, new Binding("IsRightHand"));
                recordingView.SetBinding(RecordingView.MotionClassesProperty, new Binding("MotionClasses"));
                return recordingView;
            });
        }
    }
}
