// Stand-in for Syncfusion.SfRangeSlider.XForms: a slider whose value snaps to StepFrequency and
// which reports the end of each drag.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    public enum Orientation { Horizontal }

    public enum TickPlacement { Inline }

    public enum ValuePlacement { BottomRight }

    public enum ToolTipPlacement { TopLeft }

    public class DragThumbEventArgs : EventArgs
    {
    }

    public class SfRangeSlider : ContentView
    {
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfRangeSlider), 0d, propertyChanged: (b, o, n) => ((SfRangeSlider)b).Show());
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfRangeSlider), 100d, propertyChanged: (b, o, n) => ((SfRangeSlider)b).Show());
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRangeSlider), 0d, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfRangeSlider)b).Show());

        private readonly Slider slider = new Slider(0, 100, 0);

        public SfRangeSlider()
        {
            slider.ValueChanged += (s, e) => Value = Snap(e.NewValue);
            slider.DragCompleted += (s, e) => DragCompleted?.Invoke(this, new DragThumbEventArgs());
            Content = slider;
        }

        public event EventHandler<DragThumbEventArgs> DragCompleted;

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double StepFrequency { get; set; }
        public double TickFrequency { get; set; }
        public bool ShowRange { get; set; }
        public bool ShowValueLabel { get; set; }
        public Orientation Orientation { get; set; }
        public TickPlacement TickPlacement { get; set; }
        public ValuePlacement ValuePlacement { get; set; }
        public ToolTipPlacement ToolTipPlacement { get; set; }

        private double Snap(double value)
        {
            return StepFrequency > 0 ? Minimum + Math.Round((value - Minimum) / StepFrequency) * StepFrequency : value;
        }

        private void Show()
        {
            // Maximum first when it grows, so the slider never holds Minimum above Maximum.
            if (Maximum > slider.Minimum) { slider.Maximum = Maximum; slider.Minimum = Minimum; }
            else { slider.Minimum = Minimum; slider.Maximum = Maximum; }
            slider.Value = Value;
        }
    }
}
