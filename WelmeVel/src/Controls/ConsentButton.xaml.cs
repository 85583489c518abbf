/*
 * Defines three consent button variants; Preserve keeps every member through linking.
 */
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace WelmeVel.Controls
{
    [Preserve(AllMembers = true)]
    public enum ConsentButtonType
    {
        Default,
        GreenBorder,
        Grey,
    }
}
