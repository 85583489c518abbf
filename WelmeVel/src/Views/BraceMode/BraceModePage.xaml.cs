namespace WelmeVel.Views.BraceMode
{

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class BraceModePage : BasicStatusPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BraceModePage" /> class.
        /// </summary>
        public BraceModePage()
        {
            // This title is a fixed literal, not a localized resource string.
            this.Title = "BraceMode";
            // The brace-mode content goes in MainContentView so it renders inside the shared
            // status-page frame from BasicStatusPage.
            this.MainContentView = new BraceModeView();
        }
    }
}
