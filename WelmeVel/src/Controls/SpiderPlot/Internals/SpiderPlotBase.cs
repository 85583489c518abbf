/*
 * Base for the chart layers: each is a Skia canvas view that shares the container's settings and
 * geometry. On paint it keeps the container square. It then recomputes the scale if the canvas
 * size or axis count changed, clears the canvas, lets the subclass draw, and optionally snapshots
 * the result for export. Subclasses get axis points through GetAxisPoint, which combines a
 * rotation and direction taken from IsRightHand and the axis count with the cached axis length and
 * origin. Subclasses release their Skia objects in OnDispose.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace WelmeVel.Controls.SpiderPlot.Internals
{
    internal abstract class SpiderPlotBase : SKCanvasView, IDisposable
    {
        private const double DEFAULT_PLOT_WEB_SIZE_FACTOR = 0.8;
        /// <summary>
        /// SpiderWeb divides by this to place its inner rings at 1/5 to 4/5 of the axis length.
        /// </summary>
        protected const int CHART_RADIAL_NUMBER = 5;

        /// <summary>
        /// -1 matches no real axis count, so the first CalculateScale on a non-empty canvas
        /// computes the scale.
        /// </summary>
        private int lastNumberOfAxis = -1;

        private int axisLength;
        protected readonly ObSpiderChartView container;
        protected SKPoint webOrigin;

        private double lastHeight;
        private double lastWidth;

        protected SpiderPlotBase(ObSpiderChartView pContainer)
        {
            container = pContainer;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }

        internal SKImage Snapshot { get; set; }

        private double UiScalingFactor { get; set; } = DEFAULT_PLOT_WEB_SIZE_FACTOR;

        /// <summary>
        /// When IsRightHand is false, axis indexes are reversed in ChartHelper.GetAxisPoint.
        /// </summary>
        private bool WebChartRotationClockwise => container.IsRightHand ? false : true;

        private double WebChartRotation
        {
            get
            {
                double webChartRotationL = 0.0;
                double webChartRotationR = 0.0;

                // The rotation is given in steps of PI/n. IsRightHand uses the first value of each
                // case, and otherwise the second. Example: 6 axes with IsRightHand give -3*PI/6 =
                // -PI/2, which turns axis 0 from straight up to the right of the origin. Axis
                // counts outside 3 to 8 get no rotation.
                switch (container.ChartNumberOfAxis)
                {
                    case 8:
                        webChartRotationL = -4.0;
                        webChartRotationR = 6.0;
                        break;
                    case 7:
                        webChartRotationL = -3.5;
                        webChartRotationR = 5.5;
                        break;
                    case 6:
                        webChartRotationL = -3.0;
                        webChartRotationR = 5.0;
                        break;
                    case 5:
                        webChartRotationL = -2.5;
                        webChartRotationR = 4.5;
                        break;
                    case 4:
                        webChartRotationL = -2.0;
                        webChartRotationR = -4.0;
                        break;
                    case 3:
                        webChartRotationL = -2.0;
                        webChartRotationR = -2.0;
                        break;
                }
                return container.IsRightHand ? webChartRotationL*Math.PI/container.ChartNumberOfAxis
                                             : webChartRotationR*Math.PI/container.ChartNumberOfAxis;
            }
        }

        // Attention: Decendents should dispose unmanaged stuffs!
        protected abstract void OnDispose();

        public void Dispose()
        {
            OnDispose();
        }

        protected abstract void OnDraw(SKSurface surface, int width, int height);

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            // Pins both size requests of the container to its current width to keep it square.
            // Drawing waits until layout has made Height equal Width, so a paint right after a
            // width change may draw nothing.
            if (container.HeightRequest != container.Width)
            {
                container.HeightRequest = container.Width;
            }

            if (container.WidthRequest != container.Width)
            {
                container.WidthRequest = container.Width;
            }

            if (container.Height == container.Width)
            {
                Draw(e.Surface, e.Info.Width, e.Info.Height);
            }
        }

        /// <summary>
        /// Callers must pass indexes 0..n-1 in order: 0 starts the path, and the last axis index
        /// closes it.
        /// </summary>
        protected void AddRadialPath(SKPath path, SKPoint axisPoint, int i)
        {
            if (i > 0)
            {
                path.LineTo(axisPoint);
                if (i == container.ChartNumberOfAxis - 1)
                {
                    path.Close();
                }
            }
            else
            {
                path.MoveTo(axisPoint);
            }
        }

        protected SKPoint GetAxisPoint(int axisIndex, double radius)
        {
            return ChartHelper.GetAxisPoint(axisIndex, radius, WebChartRotation, container.ChartNumberOfAxis,
                                            WebChartRotationClockwise, axisLength, webOrigin);
        }

        private void Draw(SKSurface surface, int width, int height)
        {
            CalculateScale();
            surface.Canvas.Clear();

            // Do the drawing!
            OnDraw(surface, width, height);

            // Prepare export if desired
            if (container.doExport)
            {
                // The snapshot is taken before Flush, and it completes the container's pending
                // export task if there is one.
                Snapshot = surface.Snapshot();
                container.tcs?.SetResult(true);
            }

            surface.Canvas.Flush();
        }

        private void CalculateScale()
        {
            // The scale is recomputed only when the canvas pixel size or the axis count has
            // changed, for example after the device rotates. Subclasses react through
            // OnScaleChanged.
            if (!CanvasSize.IsEmpty)
            {
                // redraw as rotating the device
                if (lastHeight != CanvasSize.Height || (lastWidth != CanvasSize.Width
                                                        || lastNumberOfAxis != container.ChartNumberOfAxis))
                {
                    lastHeight = CanvasSize.Height;
                    lastWidth = CanvasSize.Width;
                    lastNumberOfAxis = container.ChartNumberOfAxis;
                    ChartHelper.CalcScaleAndAxisLength((int)CanvasSize.Width,
						                               (int)CanvasSize.Height,
						                               WebChartRotation,
						                               container.ChartNumberOfAxis,
						                               UiScalingFactor,
						                               out axisLength);

                    // The origin is the canvas center in pixels.
                    webOrigin = new SKPoint(CanvasSize.Width/2, CanvasSize.Height/2);
                    OnScaleChanged();
                }
            }
        }

        protected virtual void OnScaleChanged()
        {
        }
    }
}
