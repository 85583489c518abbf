
/*
 * Builds a root page titled "Test" that shows a TestInterfaceView as its main content.
 */
namespace WelmeVel.Views.TestInterfacePage
{
    internal class TestInterfacePage : BasicStatusPage
    {
        public TestInterfacePage()
        {
            this.IsRoot = true;
            this.Title = "Test";
            this.MainContentView = new TestInterfaceView();
        }
    }
}
