/*
 * Android side of a Xamarin.Forms effect that draws a bottom line on an input: when the effect is
 * attached, it replaces the native control's background with the line_input_5dp drawable resource.
 */
using WelmeVel.Effects;
using WelmeVel.Droid.Effects;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("WelmeVel")]
[assembly: ExportEffect(typeof(BottomLineEffect_Droid), nameof(BottomLineEffect))]
namespace WelmeVel.Droid.Effects
{
    /// <summary>
    /// Resolved in shared code as "WelmeVel.BottomLineEffect" through the assembly attributes
    /// above.
    /// </summary>
    public class BottomLineEffect_Droid : PlatformEffect
    {
        protected override void OnAttached()
        {
            Control.SetBackgroundResource(Resource.Drawable.line_input_5dp);
        }

        /// <summary>
        /// Nothing is restored here, so the drawable stays on the control after the effect is
        /// detached.
        /// </summary>
        protected override void OnDetached()
        {
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
        }
    }
}
