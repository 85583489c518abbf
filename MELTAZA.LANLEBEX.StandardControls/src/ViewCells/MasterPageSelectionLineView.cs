using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.ViewCells
{
    /// <summary>
    /// One line of the menu: a button that opens the page with PageKey.
    /// </summary>
    public class MasterPageSelectionLineView : ContentView
    {
        public MasterPageSelectionLineView(string pageKey, string title)
        {
            PageKey = pageKey;
            Button = new Button { Text = title, BackgroundColor = Color.Transparent };
            Padding = new Thickness(20, 0);
            Content = Button;
        }

        public string PageKey { get; }

        public Button Button { get; }

        public string Title
        {
            get => Button.Text;
            set => Button.Text = value;
        }

        public bool LineIsEnabled
        {
            get => Button.IsEnabled;
            set => Button.IsEnabled = value;
        }
    }
}
