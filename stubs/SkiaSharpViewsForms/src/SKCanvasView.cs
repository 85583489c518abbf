// Stand-in for SkiaSharp.Views.Forms: SKCanvasView paints into an offscreen SkiaSharp surface of
// the view's size whenever it is invalidated or resized.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        /// <summary>The size of the surface in pixels; empty until the view has a size.</summary>
        public SKSize CanvasSize { get; private set; }

        public void InvalidateSurface()
        {
            var width = (int)Math.Round(Width > 0 ? Width : WidthRequest);
            var height = (int)Math.Round(Height > 0 ? Height : HeightRequest);
            if (width <= 0 || height <= 0)
            {
                CanvasSize = SKSize.Empty;
                return;
            }
            CanvasSize = new SKSize(width, height);
            var info = new SKImageInfo(width, height);
            using (var surface = SKSurface.Create(info))
            {
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
