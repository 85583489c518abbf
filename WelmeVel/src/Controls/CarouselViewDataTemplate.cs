/*
 * A grid used as a carousel item that registers itself in the outer CarouselView's Childs list
 * once it is sized inside the inner carousel.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CarouselViewDataTemplate : Grid
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Child does not have a parent at first size allocation, but does after.
            if (width > 0 && height > 0 && this.Parent != null && this.Parent is Xamarin.Forms.CarouselView)
            {
                // The item walks three parents up to the outer control, and the Contains check
                // stops repeated size allocations from adding duplicates.
                if (!((CarouselView)this.Parent.Parent.Parent).Childs.Contains(this))
                {
                    ((CarouselView)this.Parent.Parent.Parent).Childs.Add(this);
                }
            }
        }
    }
}
