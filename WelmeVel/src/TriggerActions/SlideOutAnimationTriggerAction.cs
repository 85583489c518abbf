/*
 * Animates the element downward by its own height over 250 ms when a trigger fires.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelmeVel.TriggerActions
{
    public class SlideOutAnimationTriggerAction : TriggerAction<VisualElement>
    {
        private async Task PerformAnimationAsync(VisualElement element)
        {
            // Height is read as the slide starts, so a 300-unit-tall element ends 300 units below
            // its layout position.
            await element.TranslateTo(0, element.Height, 250);
        }

        protected override async void Invoke(VisualElement sender)
        {
            if (sender != null)
            {
                await PerformAnimationAsync(sender);
            }
        }
    }
}
