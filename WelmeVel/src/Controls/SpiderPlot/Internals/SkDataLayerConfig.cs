/*
 * Holds one layer's pen color and stroke width, which defaults to 6.
 */
using SkiaSharp;

namespace WelmeVel.Controls.SpiderPlot.Internals
{
    internal class SkDataLayerConfig
    {
        internal SKColor DataPenColor { get; set; }
        internal int DataPenWidth { get; set; } = 6;
    }
}
