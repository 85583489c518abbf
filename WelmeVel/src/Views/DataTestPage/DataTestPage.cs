/*
 * Builds a root status page titled "Test" whose main content is a DataTestPageView.
 */
using Xamarin.Forms;

namespace WelmeVel.Views.DataTestPage
{
    public class DataTestPage : BasicStatusPage
    {
        public DataTestPage()
        {
            IsRoot = true;
            Title = "Test";
            MainContentView = new DataTestPageView();
        }
    }
}
