// Stand-in for Android.App.Activity and AndroidX's AppCompatActivity (Mono.Android): the lifecycle
// methods the system calls (see Instrumentation), permission and activity-result callbacks.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class ContextThemeWrapper : ContextWrapper
    {
        /// <summary>Nothing is drawn, so the theme is not kept.</summary>
        public virtual void SetTheme(int resid) { }
    }

    public class Activity : ContextThemeWrapper
    {
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.StartActivityForResult(this, intent, requestCode);
        public void RequestPermissions(string[] permissions, int requestCode) => ActivityThread.RequestPermissions(this, permissions, requestCode);

        /// <summary>The default back action finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>The system then pauses, stops and destroys the activity.</summary>
        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            ActivityThread.Post(() =>
            {
                var instrumentation = new Instrumentation();
                instrumentation.CallActivityOnPause(this);
                instrumentation.CallActivityOnStop(this);
                instrumentation.CallActivityOnDestroy(this);
            });
        }

        public void FinishAffinity() => Finish();

        public bool MoveTaskToBack(bool nonRoot) => true;
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
