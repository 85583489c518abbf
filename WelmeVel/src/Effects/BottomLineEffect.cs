/*
 * Resolves to whichever platform effect is registered under the name passed to the base
 * constructor.
 */
using Xamarin.Forms;

namespace WelmeVel.Effects
{
    public class BottomLineEffect : RoutingEffect
    {
        public BottomLineEffect() : base("WelmeVel.BottomLineEffect")
        {
        }
    }
}
