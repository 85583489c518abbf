/*
 * Animates the element from any translation back to its layout position over 250 ms when a trigger
 * fires.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelmeVel.TriggerActions
{
    public class SlideInAnimationTriggerAction : TriggerAction<VisualElement>
    {
        private async Task PerformAnimationAsync(VisualElement element)
        {
            await element.TranslateTo(0, 0, 250);
        }

        /// <summary>
        /// Invoke returns to the trigger at the first await, so the slide keeps running after the
        /// call ends.
        /// </summary>
        protected override async void Invoke(VisualElement sender)
        {
            if (sender != null)
            {
                await PerformAnimationAsync(sender);
            }
        }
    }
}
