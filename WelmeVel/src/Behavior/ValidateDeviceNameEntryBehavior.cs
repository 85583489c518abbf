/*
 * Keeps an Entry's text limited to letters, digits and underscores: each text change is checked
 * against a pattern, and a failing change puts the previous text back.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace WelmeVel.Behavior
{
    public class ValidateDeviceNameEntryBehavior : Behavior<Entry>
    {
        readonly Regex reg = new Regex("^[\\b\\p{L}0-9_]+$");
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += Bindable_TextChanged;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= Bindable_TextChanged;
            base.OnDetachingFrom(bindable);
        }

        void Bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty or cleared field skips the check, so the user can always clear the entry.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                return;
            }
            if (reg.IsMatch(e.NewTextValue))
            {
                ((Entry)sender).Text = e.NewTextValue;
            }
            else
            {
                ((Entry)sender).Text = e.OldTextValue ?? "";
            }
        }
    }
}
