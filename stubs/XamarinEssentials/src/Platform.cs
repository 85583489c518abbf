// Stand-in for Xamarin.Essentials' Platform on Android (Xamarin.Essentials): the activity it works with.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Context AppContext => Application.Context;

        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        // Essentials asks for no permission of its own here, so there is no request to complete.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        internal static void StartActivity(Intent intent)
        {
            if (CurrentActivity != null)
                CurrentActivity.StartActivity(intent);
            else
                AppContext.StartActivity(intent.SetFlags(ActivityFlags.NewTask));
        }
    }
}
