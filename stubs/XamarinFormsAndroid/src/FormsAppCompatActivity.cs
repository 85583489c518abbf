// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity (Xamarin.Forms.Platform.Android):
// loads the Forms application and turns the activity's lifecycle into its start, sleep and resume.
using System.Linq;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        private enum LifecycleState { Uninitialized, OnCreate, OnStart, OnResume, OnPause, OnStop, OnRestart, OnDestroy }

        private Application application;
        private LifecycleState previousState;
        private LifecycleState currentState;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Application.ClearCurrent();
            SetState(LifecycleState.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(LifecycleState.OnStart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (application != null && application.On<PlatformConfiguration.Android>().GetSendAppearingEventOnResume())
                application.MainPage?.SendAppearing();
            SetState(LifecycleState.OnResume);
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (application != null && application.On<PlatformConfiguration.Android>().GetSendDisappearingEventOnPause())
                application.MainPage?.SendDisappearing();
            SetState(LifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(LifecycleState.OnStop);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(LifecycleState.OnRestart);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SetState(LifecycleState.OnDestroy);
        }

        /// <summary>An open menu closes first; then the page on top (a modal page, else the main page) handles back.</summary>
        public override void OnBackPressed()
        {
            if (!SendBackButtonPressed(application))
                base.OnBackPressed();
        }

        internal static bool SendBackButtonPressed(Application application)
        {
            var top = application?.NavigationProxy.ModalStack.LastOrDefault() ?? application?.MainPage;
            if (top is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return true;
            }
            return top != null && top.SendBackButtonPressed();
        }

        private void SetState(LifecycleState state)
        {
            previousState = currentState;
            currentState = state;
            if (application == null)
                return;
            if (previousState == LifecycleState.OnCreate && currentState == LifecycleState.OnStart)
                application.SendStart();
            else if (previousState == LifecycleState.OnRestart && currentState == LifecycleState.OnStart)
                application.SendResume();
            else if (previousState == LifecycleState.OnPause && currentState == LifecycleState.OnStop)
                application.SendSleep();
        }
    }
}
