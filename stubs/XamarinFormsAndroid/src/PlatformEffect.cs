// Stand-in for Xamarin.Forms.Platform.Android.PlatformEffect (Xamarin.Forms.Platform.Android): the base
// of Android effects. Nothing renders here, so no native control is attached to it.
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<ViewGroup, View>
    {
    }
}
