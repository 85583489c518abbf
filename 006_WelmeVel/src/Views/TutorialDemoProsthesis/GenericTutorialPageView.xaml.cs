using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.TutorialDemoProsthesis {

   [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class GenericTutorialPageView : BasicView {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public GenericTutorialPageView () {
            // Builds the controls declared in XAML; without it the page stays empty.
            InitializeComponent ();
        }

    }
}
