// Stand-in for Syncfusion.SfChart.XForms: the chart lists its data points as text; circular series
// list them through the legend's item template with the colour of each slice.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum ChartColorPalette { Metro, Custom }

    public class ChartAxis : BindableObject
    {
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class NumericalAxis : ChartAxis
    {
    }

    public class ChartLegend : BindableObject
    {
        public bool IsVisible { get; set; } = true;
        public DataTemplate ItemTemplate { get; set; }
    }

    /// <summary>One row of the legend: the slice colour and its data point.</summary>
    public class LegendItem
    {
        public Color IconColor { get; set; }
        public object DataPoint { get; set; }
    }

    public class ChartColorModel : BindableObject
    {
        public static readonly BindableProperty CustomBrushesProperty = BindableProperty.Create(nameof(CustomBrushes), typeof(IList<Color>), typeof(ChartColorModel), null, propertyChanged: (b, o, n) => ((ChartColorModel)b).Owner?.Chart?.Draw());

        public ChartColorPalette Palette { get; set; }
        public IList<Color> CustomBrushes { get => (IList<Color>)GetValue(CustomBrushesProperty); set => SetValue(CustomBrushesProperty, value); }
        internal ChartSeries Owner { get; set; }

        internal Color GetColor(int index)
        {
            var brushes = Palette == ChartColorPalette.Custom ? CustomBrushes : null;
            return brushes != null && brushes.Count > 0 ? brushes[index % brushes.Count] : Color.Default;
        }
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null, propertyChanged: OnItemsSourceChanged);

        private ChartColorModel colorModel;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public string Label { get; set; }
        public Color Color { get; set; } = Color.Default;

        public ChartColorModel ColorModel
        {
            get => colorModel;
            set
            {
                colorModel = value;
                if (value == null) return;
                value.Owner = this;
                SetInheritedBindingContext(value, BindingContext);
            }
        }

        internal SfChart Chart { get; set; }

        internal virtual bool IsCircular => false;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (colorModel != null) SetInheritedBindingContext(colorModel, BindingContext);
        }

        internal object Read(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path)) return item;
            return item.GetType().GetProperty(path)?.GetValue(item);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var series = (ChartSeries)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection) oldCollection.CollectionChanged -= series.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection) newCollection.CollectionChanged += series.OnCollectionChanged;
            series.Chart?.Draw();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Chart?.Draw();
    }

    public class ColumnSeries : ChartSeries
    {
    }

    public class DoughnutSeries : ChartSeries
    {
        internal override bool IsCircular => true;
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    [ContentProperty(nameof(Series))]
    public class SfChart : ContentView
    {
        private readonly StackLayout layout = new StackLayout();

        public SfChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                foreach (var series in Series)
                {
                    series.Chart = this;
                    SetInheritedBindingContext(series, BindingContext);
                }
                Draw();
            };
            Content = layout;
        }

        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartLegend Legend { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series) SetInheritedBindingContext(series, BindingContext);
        }

        internal void Draw()
        {
            layout.Children.Clear();
            foreach (var series in Series)
            {
                if (!string.IsNullOrEmpty(series.Label)) layout.Children.Add(new Label { Text = series.Label });
                var points = series.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                for (var i = 0; i < points.Count; i++)
                {
                    var color = series.ColorModel?.GetColor(i) ?? series.Color;
                    if (series.IsCircular && Legend?.ItemTemplate?.CreateContent() is View row)
                    {
                        row.BindingContext = new LegendItem { IconColor = color, DataPoint = points[i] };
                        layout.Children.Add(row);
                    }
                    else
                    {
                        layout.Children.Add(new Label { Text = $"{series.Read(points[i], series.XBindingPath)}: {series.Read(points[i], series.YBindingPath)}" });
                    }
                }
            }
        }
    }
}
