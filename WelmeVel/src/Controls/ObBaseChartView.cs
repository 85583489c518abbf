/*
 * Provides a base chart view whose subclasses share chart colours in SkiaSharp form. Each instance
 * builds its own DataColors set at construction time. That set converts two theme colours from the
 * application resources plus fixed RGB palettes into SKColor values. A single static lock object
 * is shared by every instance.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ObBaseChartView : ContentView
    {
        /// <summary>
        /// Created by the field initializer when the view is constructed, so Application.Current
        /// must already hold the ObPrimary and ObPrimary20 resources as Color values, or
        /// construction fails.
        /// </summary>
        protected DataColors cC = new DataColors();

        /// <summary>
        /// Because it is static, locking on it serializes work across every instance of this view
        /// and of its subclasses, not only within one view.
        /// </summary>
        protected static readonly object Locker = new object();

        protected class DataColors
        {
            /// <summary>
            /// Scales channel values from 0 to 1 up to bytes; Convert.ToByte rounds ties to even,
            /// so 0.5 gives 127.5 and becomes 128, and a value that rounds outside 0 to 255 throws
            /// an OverflowException.
            /// </summary>
            static SKColor FromRgb(double r, double g, double b, double a = 1.0)
            {
                return new SKColor(
                    Convert.ToByte(r * 255.0),
                    Convert.ToByte(g * 255.0),
                    Convert.ToByte(b * 255.0),
                    Convert.ToByte(a * 255.0));
            }

            /// <summary>
            /// Xamarin.Forms Color stores its channels as doubles from 0 to 1, which is the range
            /// FromRgb expects, and alpha is carried over as well.
            /// </summary>
            static SKColor FromColor(Color color)
            {
                return FromRgb(color.R, color.G, color.B, color.A);
            }

            public SKColor ObPrimaryColor { get; set; } = FromColor((Color)Application.Current.Resources["ObPrimary"]);

            public SKColor ObPrimary20 { get; set; } = FromColor((Color)Application.Current.Resources["ObPrimary20"]);

            /// <summary>
            /// A fixed colour, not read from the application resources.
            /// </summary>
            public SKColor ObPrimaryColor2 { get; set; } = FromColor(Color.DeepPink);

            /// <summary>
            /// Each palette is built anew for every DataColors instance; the list properties are
            /// get-only, but their items can still be replaced or added to.
            /// </summary>
            public List<SKColor> ObciColors { get; } = new List<SKColor>()
            {
                FromRgb(0.298, 0.298, 0.298),
                FromRgb(0.482, 0.580, 0.22),
                FromRgb(0.020, 0.196, 0.509),
                FromRgb(1.0, 1.0, 1.0),
                FromRgb(0.902, 0.275, 0.196),
                FromRgb(0.941, 0.565, 0.517),
                FromRgb(0.968, 0.78, 0.757),
                FromRgb(0.333, 0.314, 0.275),
                FromRgb(0.6, 0.588, 0.565),
                FromRgb(0.8, 0.792, 0.78),
                FromRgb(0.867, 0.863, 0.855),
                FromRgb(0.96, 0.96, 0.957),
                FromRgb(0.451, 0, 0.157),
                FromRgb(0.671, 0.400, 0.494),
                FromRgb(0.835, 0.698, 0.745),
                FromRgb(0.373, 0.627, 0.686),
                FromRgb(0.624, 0.776, 0.812),
                FromRgb(0.812, 0.886, 0.906),
                FromRgb(0.569, 0.678, 0.255),
                FromRgb(0.741, 0.808, 0.553),
                FromRgb(0.871, 0.902, 0.776),
                FromRgb(0.968, 0.678, 0.09),
                FromRgb(0.98, 0.807, 0.455),
                FromRgb(0.992, 0.902, 0.726)
            };

            /// <summary>
            /// Several entries repeat, so code that picks colours by position can get the same
            /// colour for different positions.
            /// </summary>
            public List<SKColor> PreDefTalvoraColors { get; } = new List<SKColor>()
            {
                FromRgb(0.867, 0.863, 0.855),
                FromRgb(0.020, 0.196, 0.510),
                FromRgb(0.451, 0, 0.157),
                FromRgb(0.373, 0.627, 0.686),
                FromRgb(0.968, 0.678, 0.090),
                FromRgb(0.569, 0.678, 0.255),
                FromRgb(0.333, 0.314, 0.275),
                FromRgb(1.0, 1.0, 1.0),
                FromRgb(0.902, 0.275, 0.196),
                FromRgb(1.0, 1.0, 1.0),
                FromRgb(0.298, 0.298, 0.298),
                FromRgb(0, 0, 0),
                FromRgb(0.867, 0.863, 0.855),
                FromRgb(1.0, 1.0, 1.0),
                FromRgb(1.0, 1.0, 1.0),
            };
        }
    }
}
