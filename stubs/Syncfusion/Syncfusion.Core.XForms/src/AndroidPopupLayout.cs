// Stand-in for Syncfusion.XForms.Android.PopupLayout: the Android renderer needs no set-up here.
namespace Syncfusion.XForms.Android.PopupLayout
{
    public static class SfPopupLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}
