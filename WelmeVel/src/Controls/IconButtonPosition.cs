/*
 * Lists the Start, End, Top and Bottom icon positions, kept through linking.
 */
using Xamarin.Forms.Internals;

namespace WelmeVel.Controls
{
    [Preserve(AllMembers = true)]
    public enum IconButtonPosition
    {
        Start,
        End,
        Top,
        Bottom
    }
}
