/*
 * Two icon button looks, Solid and Bordered, kept through linking by Preserve.
 */
using Xamarin.Forms.Internals;

namespace WelmeVel.Controls
{
    [Preserve(AllMembers = true)]
    public enum IconButtonState
    {
        Solid,
        Bordered
    }
}
