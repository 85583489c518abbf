/*
 * Draws the chart grid when ShowGrid is set: an outer polygon through every axis end, four inner
 * polygons at 1/5 to 4/5 of the axis length, and a spoke from the center to each axis end. All
 * strokes use one paint, whose color is set through ChartAxisColor.
 */
using SkiaSharp;

namespace WelmeVel.Controls.SpiderPlot.Internals
{
    internal class SpiderWeb : SpiderPlotBase
    {
        private readonly SKPaint chartAxisPaint = new SKPaint { Style = SKPaintStyle.Stroke, IsAntialias = true };

        internal SpiderWeb(ObSpiderChartView pContainer) : base(pContainer)
        {
            // The pen width is read from the container only here, so later changes to
            // ChartAxisPenWidth do not reach this paint.
            chartAxisPaint.StrokeWidth = ((float)container.ChartAxisPenWidth);
        }

        internal SKColor ChartAxisColor
        {
            get
            {
                return chartAxisPaint.Color;
            }

            set
            {
                chartAxisPaint.Color = value;
            }
        }

        protected override void OnDispose()
        {
            chartAxisPaint.Dispose();
        }

        protected override void OnDraw(SKSurface surface, int width, int height)
        {
            if (!container.ShowGrid)
            {
                return;
            }

            // The origin is reset to the drawn surface's center before any axis point is computed.
            webOrigin = new SKPoint(width/2f, height/2f);

            // Surrounding
            using (SKPath radialPath = new SKPath())
            {
                for (int t = 0; t < container.ChartNumberOfAxis; t++)
                {
                    AddRadialPath(radialPath, GetAxisPoint(t, 1.0), t);
                }

                surface.Canvas.DrawPath(radialPath, chartAxisPaint);
            }

            // Radials
            for (int i = 1; i < CHART_RADIAL_NUMBER; i++)
            {
                using (SKPath radialPath = new SKPath())
                {
                    for (int t = 0; t < container.ChartNumberOfAxis; t++)
                    {
                        // Example: i = 2 places each corner at 2/5 of the axis length.
                        AddRadialPath(radialPath, GetAxisPoint(t, (((double)i)/CHART_RADIAL_NUMBER)), t);
                    }

                    surface.Canvas.DrawPath(radialPath, chartAxisPaint);
                }
            }

            // Axes
            for (int t = 0; t < container.ChartNumberOfAxis; t++)
            {
                SKPoint axisPoint = GetAxisPoint(t, 1.0);
                surface.Canvas.DrawLine(webOrigin.X, webOrigin.Y, axisPoint.X, axisPoint.Y, chartAxisPaint);
            }
        }
    }
}
