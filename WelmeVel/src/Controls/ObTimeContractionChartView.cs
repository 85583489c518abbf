using Xamarin.Forms;

namespace WelmeVel.Controls
{
    /// <summary>
    /// Recording progress of one movement: the motion class to perform, then the preparation
    /// countdown and the contraction time as two bars (0 to 1).
    /// </summary>
    public class ObTimeContractionChartView : ObBaseChartView
    {
        public static readonly BindableProperty PreparationProgressProperty = BindableProperty.Create(
            nameof(PreparationProgress), typeof(float), typeof(ObTimeContractionChartView), 0f,
            propertyChanged: (b, o, n) => ((ObTimeContractionChartView)b).preparationBar.Progress = (float)n);

        public static readonly BindableProperty ContractionProperty = BindableProperty.Create(
            nameof(Contraction), typeof(float), typeof(ObTimeContractionChartView), 0f,
            propertyChanged: (b, o, n) => ((ObTimeContractionChartView)b).contractionBar.Progress = (float)n);

        public static readonly BindableProperty IsMotionClassViewVisibleProperty = BindableProperty.Create(
            nameof(IsMotionClassViewVisible), typeof(bool), typeof(ObTimeContractionChartView), true,
            propertyChanged: (b, o, n) => ((ObTimeContractionChartView)b).motionClassView.IsVisible = (bool)n);

        public static readonly BindableProperty MotionClassIndexProperty = BindableProperty.Create(
            nameof(MotionClassIndex), typeof(int), typeof(ObTimeContractionChartView), 0,
            propertyChanged: (b, o, n) => ((ObTimeContractionChartView)b).motionClassView.MotionClassIndex = (int)n);

        public static readonly BindableProperty IsRightHandProperty = BindableProperty.Create(
            nameof(IsRightHand), typeof(bool), typeof(ObTimeContractionChartView), true,
            propertyChanged: (b, o, n) => ((ObTimeContractionChartView)b).motionClassView.IsRightHand = (bool)n);

        public static readonly BindableProperty IsBeBionicProperty = BindableProperty.Create(
            nameof(IsBeBionic), typeof(bool), typeof(ObTimeContractionChartView), false,
            propertyChanged: (b, o, n) => ((ObTimeContractionChartView)b).motionClassView.IsBeBionic = (bool)n);

        private readonly MotionClassView motionClassView = new MotionClassView { HeightRequest = 120, WidthRequest = 120, HorizontalOptions = LayoutOptions.Center };
        private readonly ProgressBar preparationBar = new ProgressBar();
        private readonly ProgressBar contractionBar = new ProgressBar();

        public ObTimeContractionChartView()
        {
            preparationBar.ProgressColor = Color.FromRgb(cC.ObPrimary20.Red, cC.ObPrimary20.Green, cC.ObPrimary20.Blue);
            contractionBar.ProgressColor = Color.FromRgb(cC.ObPrimaryColor.Red, cC.ObPrimaryColor.Green, cC.ObPrimaryColor.Blue);
            Content = new StackLayout { Children = { motionClassView, preparationBar, contractionBar } };
        }

        public float PreparationProgress
        {
            get => (float)GetValue(PreparationProgressProperty);
            set => SetValue(PreparationProgressProperty, value);
        }

        public float Contraction
        {
            get => (float)GetValue(ContractionProperty);
            set => SetValue(ContractionProperty, value);
        }

        public bool IsMotionClassViewVisible
        {
            get => (bool)GetValue(IsMotionClassViewVisibleProperty);
            set => SetValue(IsMotionClassViewVisibleProperty, value);
        }

        public int MotionClassIndex
        {
            get => (int)GetValue(MotionClassIndexProperty);
            set => SetValue(MotionClassIndexProperty, value);
        }

        public bool IsRightHand
        {
            get => (bool)GetValue(IsRightHandProperty);
            set => SetValue(IsRightHandProperty, value);
        }

        public bool IsBeBionic
        {
            get => (bool)GetValue(IsBeBionicProperty);
            set => SetValue(IsBeBionicProperty, value);
        }
    }
}
