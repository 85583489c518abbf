/*
 * Holds one settable Xamarin.Forms border color; no other configuration is kept.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using WelmeVel.Extensions;

namespace WelmeVel.Controls.SpiderPlot {
    public class DataLayerConfig {
        public Color BorderColor { get; set; }
    }
}
