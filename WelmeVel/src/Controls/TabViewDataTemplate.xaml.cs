/*
 * A Grid that carries a header string, empty by default, alongside its children.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class TabViewDataTemplate : Grid
    {
        public string Header { get; set; } = string.Empty;
    }
}
