/*
 * Code-behind for a compiled-XAML page that derives from BasicView.
 */
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.AccountManagement {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountManagementPageView : BasicView {
		public AccountManagementPageView() {
			// Builds the page's controls from its XAML markup.
			InitializeComponent();
		}
	}
}
