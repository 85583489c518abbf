/*
 * Code-behind for a compiled XAML view derived from BasicView; it adds nothing beyond loading its
 * markup.
 */
using Syncfusion.SfRating.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Training
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingView : BasicView
    {
        public TrainingView()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
