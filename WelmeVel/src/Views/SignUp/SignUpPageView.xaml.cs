using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.SignUp
{
    /// <summary>
    /// The sign up page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPageView : BasicView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignUpPageView" /> class.
        /// </summary>
        public SignUpPageView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }

    }
}
