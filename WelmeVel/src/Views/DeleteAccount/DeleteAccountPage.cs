/*
 * Builds a status page titled DeleteAccount, with a DeleteAccountPageView as its main content.
 */
namespace WelmeVel.Views.DeleteAccount
{
    public class DeleteAccountPage : BasicStatusPage
    {

        public DeleteAccountPage()
        {
            Title = "DeleteAccount";
            MainContentView = new DeleteAccountPageView();
        }
    }
}
