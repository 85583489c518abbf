/*
 * Code-behind for a XAML-compiled page view whose header image is set through a forwarding
 * property.
 */
using WelmeVel.Core.Enumerations;
using WelmeVel.Resources;
using WelmeVel.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.GenericConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericConsentPageView : BasicView
    {
        public GenericConsentPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes go straight to contentHeaderImage.TitleImage, so this property keeps no
        /// value of its own.
        /// </summary>
        public string HeaderImageString { get => contentHeaderImage.TitleImage; set => contentHeaderImage.TitleImage = value; }
    }
}
