using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using WelmeVel.Controls.SpiderPlot.Internals;
using Xamarin.Forms;

namespace WelmeVel.Controls.SpiderPlot
{
    /// <summary>
    /// Spider plot of the electrode signals: grid, live data with the grip templates, and the
    /// electrode badges, drawn as three stacked canvas layers.
    /// </summary>
    public class ObSpiderChartView : ObBaseChartView
    {
        /// <summary>
        /// Side in pixels an export is drawn at while the view has no size of its own.
        /// </summary>
        private const int EXPORT_SIZE = 800;

        internal static readonly string[] ChartAxisTitles = { "1", "2", "3", "4", "5", "6", "7", "8" };

        public static readonly BindableProperty ChartAxisPenWidthProperty = Create(nameof(ChartAxisPenWidth), typeof(double), 1d);
        public static readonly BindableProperty IsEmbeddedProperty = Create(nameof(IsEmbedded), typeof(bool), false);
        public static readonly BindableProperty IsRightHandProperty = Create(nameof(IsRightHand), typeof(bool), true);
        public static readonly BindableProperty ChartNumberOfAxisProperty = Create(nameof(ChartNumberOfAxis), typeof(byte), (byte)8);
        public static readonly BindableProperty ActiveInputsProperty = Create(nameof(ActiveInputs), typeof(byte), (byte)255);
        public static readonly BindableProperty ChannelMaskProperty = Create(nameof(ChannelMask), typeof(byte), (byte)255);
        public static readonly BindableProperty ChartDataProperty = Create(nameof(ChartData), typeof(float[]), new float[8]);
        public static readonly BindableProperty TemplateDataProperty = Create(nameof(TemplateData), typeof(float[][]), null);
        public static readonly BindableProperty ShowTemplatesProperty = Create(nameof(ShowTemplates), typeof(bool), true);
        public static readonly BindableProperty ShowGridProperty = Create(nameof(ShowGrid), typeof(bool), true);
        public static readonly BindableProperty ShowElectrodesProperty = Create(nameof(ShowElectrodes), typeof(bool), true);
        public static readonly BindableProperty HighlightTemplateIndexProperty = Create(nameof(HighlightTemplateIndex), typeof(int), -1);

        internal readonly string fontName = DefaultConfiguration.FontName;
        internal bool doExport;
        internal TaskCompletionSource<bool> tcs;

        private readonly SpiderWeb spiderWeb;
        private readonly DataChart dataChart;
        private readonly SpiderWebTitles spiderWebTitles;

        public ObSpiderChartView()
        {
            DataLayers = DefaultConfiguration.DataLayerConfigs
                .Select(layer => new SkDataLayerConfig { DataPenColor = ToSkColor(layer.BorderColor) })
                .ToArray();

            spiderWeb = new SpiderWeb(this) { ChartAxisColor = cC.ObciColors[8] };
            dataChart = new DataChart(this) { skDataPathColor = cC.ObPrimary20 };
            spiderWebTitles = new SpiderWebTitles(this)
            {
                axisTitleDefaultBackgroundColor = SKColors.White,
                axisTitleDefaultBorderColor = cC.ObPrimaryColor,
                axisTitleDefaultFontColor = cC.ObPrimaryColor,
                axisTitleNotConnectedBackgroundColor = cC.ObciColors[10],
                axisTitleNotConnectedBorderColor = cC.ObciColors[8],
                axisTitleNotConnectedFontColor = cC.ObciColors[8],
                axisTitleSignalDisturbedBackgroundColor = cC.ObciColors[6],
                axisTitleSignalDisturbedBorderColor = cC.ObciColors[4],
                axisTitleSignalDisturbedFontColor = cC.ObciColors[4]
            };

            Content = new Grid { Children = { spiderWeb, dataChart, spiderWebTitles } };
        }

        public double ChartAxisPenWidth { get => (double)GetValue(ChartAxisPenWidthProperty); set => SetValue(ChartAxisPenWidthProperty, value); }
        public bool IsEmbedded { get => (bool)GetValue(IsEmbeddedProperty); set => SetValue(IsEmbeddedProperty, value); }
        public bool IsRightHand { get => (bool)GetValue(IsRightHandProperty); set => SetValue(IsRightHandProperty, value); }
        public byte ChartNumberOfAxis { get => (byte)GetValue(ChartNumberOfAxisProperty); set => SetValue(ChartNumberOfAxisProperty, value); }
        public byte ActiveInputs { get => (byte)GetValue(ActiveInputsProperty); set => SetValue(ActiveInputsProperty, value); }
        public byte ChannelMask { get => (byte)GetValue(ChannelMaskProperty); set => SetValue(ChannelMaskProperty, value); }
        public float[] ChartData { get => (float[])GetValue(ChartDataProperty); set => SetValue(ChartDataProperty, value); }
        public float[][] TemplateData { get => (float[][])GetValue(TemplateDataProperty); set => SetValue(TemplateDataProperty, value); }
        public bool ShowTemplates { get => (bool)GetValue(ShowTemplatesProperty); set => SetValue(ShowTemplatesProperty, value); }
        public bool ShowGrid { get => (bool)GetValue(ShowGridProperty); set => SetValue(ShowGridProperty, value); }
        public bool ShowElectrodes { get => (bool)GetValue(ShowElectrodesProperty); set => SetValue(ShowElectrodesProperty, value); }
        public int HighlightTemplateIndex { get => (int)GetValue(HighlightTemplateIndexProperty); set => SetValue(HighlightTemplateIndexProperty, value); }

        internal SkDataLayerConfig[] DataLayers { get; }

        /// <summary>
        /// Draws each layer once more, takes its snapshot and returns the layers stacked as one PNG.
        /// </summary>
        public async Task<Stream> Export()
        {
            var layers = new SpiderPlotBase[] { spiderWeb, dataChart, spiderWebTitles };
            var size = Width > 0 ? (int)Width : EXPORT_SIZE;
            doExport = true;
            try
            {
                foreach (var layer in layers)
                {
                    if (layer.Width <= 0)
                    {
                        layer.WidthRequest = layer.HeightRequest = size;
                    }

                    tcs = new TaskCompletionSource<bool>();
                    layer.InvalidateSurface();
                    await Task.WhenAny(tcs.Task, Task.Delay(2000));
                }
            }
            finally
            {
                doExport = false;
                tcs = null;
            }

            using (var surface = SKSurface.Create(new SKImageInfo(size, size)))
            {
                surface.Canvas.Clear(ToSkColor(BackgroundColor));
                foreach (var layer in layers.Where(l => l.Snapshot != null))
                {
                    surface.Canvas.DrawImage(layer.Snapshot, 0, 0);
                }

                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    var stream = new MemoryStream();
                    data.SaveTo(stream);
                    stream.Position = 0;
                    return stream;
                }
            }
        }

        private static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(ObSpiderChartView), defaultValue, propertyChanged: OnChartChanged);
        }

        private static void OnChartChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var chart = (ObSpiderChartView)bindable;
            // The layers are made after the properties get their defaults.
            if (chart.dataChart == null)
            {
                return;
            }

            chart.dataChart.UpdateTemplateData();
            chart.spiderWeb.InvalidateSurface();
            chart.dataChart.InvalidateSurface();
            chart.spiderWebTitles.InvalidateSurface();
        }

        private static SKColor ToSkColor(Color color)
        {
            return color.A < 0 ? SKColors.White : new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
