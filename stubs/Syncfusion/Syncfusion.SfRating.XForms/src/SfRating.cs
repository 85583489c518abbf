// Stand-in for Syncfusion.SfRating.XForms: the rating shows as a row of filled and empty stars.
using Xamarin.Forms;

namespace Syncfusion.SfRating.XForms
{
    public class SfRatingSettings
    {
        public Color RatedFill { get; set; }
        public Color UnRatedFill { get; set; }
        public double RatedStrokeWidth { get; set; }
        public double UnRatedStrokeWidth { get; set; }
    }

    public class SfRating : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRating), 0d, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfRating)b).Show());

        private readonly Label stars = new Label();

        public SfRating()
        {
            Content = stars;
            Show();
        }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public int ItemCount { get; set; } = 5;
        public double ItemSize { get; set; }
        public bool ReadOnly { get; set; }
        public SfRatingSettings RatingSettings { get; set; }

        private void Show()
        {
            var rated = (int)System.Math.Round(System.Math.Max(0, System.Math.Min(ItemCount, Value)));
            stars.Text = new string('★', rated) + new string('☆', ItemCount - rated);
        }
    }
}
