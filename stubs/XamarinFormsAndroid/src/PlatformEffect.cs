// Stand-in for Xamarin.Forms.Platform.Android.PlatformEffect (Xamarin.Forms.Platform.Android): the base
// of Android effects. Nothing renders here, so no native control is attached to it.
namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }
}
