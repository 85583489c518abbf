/*
 * Code-behind for a XAML view that builds its markup and clears the search entry's focus whenever
 * the country list's selection changes.
 */
using WelmeVel.Extensions;
using WelmeVel.Resources.Fonts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.SelectCountry
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCountryView : ContentView
    {
        public SelectCountryView()
        {
            InitializeComponent();
        }

        private void CountrySfListView_OnSelectionChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            // Dropping focus ends text input in the search entry once a list item is picked.
            controlSearchEntry.Unfocus();
        }
    }
}
