/*
 * Draws a round label at each axis end when ShowElectrodes is set, colored by that axis's bit in
 * the container's input masks. Sizes scale with the surface width. The labels sit just inside the
 * grid edge when embedded, and a tenth beyond it otherwise. The text comes from
 * ObSpiderChartView.ChartAxisTitles, which needs an entry for each axis.
 */
using SkiaSharp;

namespace WelmeVel.Controls.SpiderPlot.Internals
{
    internal class SpiderWebTitles : SpiderPlotBase
    {
        private readonly SKPaint axisTitleBackgroundPaint = new SKPaint
        {
            Style = SKPaintStyle.StrokeAndFill,
            StrokeWidth = 2,
            IsAntialias = true
        };

        private readonly SKPaint axisTitleBorderPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 2,
            IsAntialias = true
        };

        private readonly SKPaint axisTitlePaint = new SKPaint
        {
            TextAlign = SKTextAlign.Center,
            IsAntialias = true
        };

        private float chartTitleWidth;

        internal SKColor axisTitleSignalDisturbedBackgroundColor;
        internal SKColor axisTitleSignalDisturbedBorderColor;
        internal SKColor axisTitleSignalDisturbedFontColor;

        internal SKColor axisTitleNotConnectedBackgroundColor;
        internal SKColor axisTitleNotConnectedBorderColor;
        internal SKColor axisTitleNotConnectedFontColor;

        internal SKColor axisTitleDefaultBackgroundColor;
        internal SKColor axisTitleDefaultBorderColor;
        internal SKColor axisTitleDefaultFontColor;

        internal SpiderWebTitles(ObSpiderChartView pContainer) : base(pContainer)
        {
            // The typeface is resolved once, from the container's font name, when the layer is
            // created.
            SKTypeface font = SKTypeface.FromFamilyName(container.fontName);
            axisTitlePaint.Typeface = font;
            axisTitlePaint.TextAlign = SKTextAlign.Center;
        }

        protected override void OnDispose()
        {
            axisTitleBackgroundPaint.Dispose();
            axisTitleBorderPaint.Dispose();
            axisTitlePaint.Dispose();
        }

        protected override void OnDraw(SKSurface surface, int width, int height)
        {
            if (!container.ShowElectrodes)
            {
                return;
            }

            // Example: an 800 pixel wide surface gives a badge width of 50, a radius of 25, a text
            // size of about 33 and a baseline offset of 12.5.
            chartTitleWidth = width/16f;

            for (int i = 0; i < container.ChartNumberOfAxis; i++)
            {
                if (container.IsEmbedded)
                {
                    MakeAxisTitle(surface.Canvas, i, GetAxisPoint(i, 0.998), ObSpiderChartView.ChartAxisTitles[i]);
                }
                else
                {
                    MakeAxisTitle(surface.Canvas, i, GetAxisPoint(i, 1.1), ObSpiderChartView.ChartAxisTitles[i]);
                }
            }
        }

        private void MakeAxisTitle(SKCanvas canvas, int index, SKPoint p, string axisText)
        {
            double offset = chartTitleWidth/4;
            // Each axis has one bit: index 0 gives 1 and index 3 gives 8. From index 8 on, the
            // byte cast yields 0, which falls through to the not-connected colors.
            byte channelAndMask = (byte)(index > 0 ? (1 << index) : 1);

            // A set bit in ActiveInputs with a clear bit in ChannelMask selects the disturbed
            // colors, a bit set in both selects the defaults, and a clear bit in ActiveInputs
            // selects not-connected. Example: ActiveInputs 5 with ChannelMask 1 makes axis 2
            // disturbed and axis 1 not connected.
            if ((container.ActiveInputs & channelAndMask) != 0)
            {
                axisTitleBackgroundPaint.StrokeWidth = 2;
                if ((container.ChannelMask & channelAndMask) == 0)
                {
                    axisTitleBackgroundPaint.Color = axisTitleSignalDisturbedBackgroundColor;
                    axisTitleBorderPaint.Color = axisTitleSignalDisturbedBorderColor;
                    axisTitlePaint.Color = axisTitleSignalDisturbedFontColor;
                }
                else
                {
                    axisTitleBackgroundPaint.Color = axisTitleDefaultBackgroundColor;
                    axisTitleBorderPaint.Color = axisTitleDefaultBorderColor;
                    axisTitlePaint.Color = axisTitleDefaultFontColor;
                }
            }
            else
            {
                axisTitleBackgroundPaint.Color = axisTitleNotConnectedBackgroundColor;
                axisTitleBorderPaint.Color = axisTitleNotConnectedBorderColor;
                axisTitlePaint.Color = axisTitleNotConnectedFontColor;
            }

            axisTitlePaint.TextSize = (float)(2f*chartTitleWidth/3f);
            // The fill is drawn first, then the border, then the text, so the text stays on top.
            // The quarter-width offset moves the baseline down to roughly center the text in the
            // circle.
            canvas.DrawCircle(p, chartTitleWidth/2, axisTitleBackgroundPaint);
            canvas.DrawCircle(p, chartTitleWidth/2, axisTitleBorderPaint);
            canvas.DrawText(axisText, p.X, (float)(p.Y + offset), axisTitlePaint);
        }
    }
}
