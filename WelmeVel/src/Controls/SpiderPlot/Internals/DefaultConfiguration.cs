/*
 * Provides the spider chart's default font name and a default list of eight data layer
 * configurations whose border colors come from application resources. Both are computed on every
 * access. The list is new each time, so a caller can change its copy without affecting others.
 * Each access needs Application.Current to hold all eight color keys.
 */
using System.Collections.Generic;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;

namespace WelmeVel.Controls.SpiderPlot.Internals
{
    internal static class DefaultConfiguration
    {
        internal static string FontName
        {
            get
            {
                // Each branch returns the same name, so the platform does not change the result.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return "WorkSans";
                    case Device.Android:
                        return "WorkSans";
                    case Device.UWP:
                        return "WorkSans";
                    default:
                        return "WorkSans";
                }
            }
        }

        internal static List<DataLayerConfig> DataLayerConfigs
        {
            get
            {
                // Entries are positional and set only BorderColor. The comments are their only
                // labels, so reordering changes which color sits at each index. A resource that is
                // not a Color makes its cast throw.
                return new List<DataLayerConfig>()
                {
                    new DataLayerConfig
                    {
                        // Open
                        BorderColor = (Color)Application.Current.Resources["ColorOpen"]
                    },
                    new DataLayerConfig
                    {
                        // Tripod
                        BorderColor = (Color)Application.Current.Resources["ColorTripod"]
                    },
                    new DataLayerConfig
                    {
                        // Power
                        BorderColor = (Color)Application.Current.Resources["ColorPower"]
                    },
                    new DataLayerConfig
                    {
                        // Active finger
                        BorderColor = (Color)Application.Current.Resources["ColorActiveFinger"]
                    },
                    new DataLayerConfig
                    {
                        // AS1
                        BorderColor = (Color)Application.Current.Resources["ColorPrecisionOpen"]
                    },
                    new DataLayerConfig
                    {
                        // AS2
                        BorderColor = (Color)Application.Current.Resources["ColorPrecisionClose"]
                    },
                    new DataLayerConfig
                    {
                        // Pronation
                        BorderColor = (Color)Application.Current.Resources["ColorPronation"]
                    },
                    new DataLayerConfig
                    {
                        // Supination
                        BorderColor = (Color)Application.Current.Resources["ColorSupination"]
                    }

                };
            }
        }
    }
}
