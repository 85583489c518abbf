/*
 * Builds a header view: a large filled circle overflowing the top of the screen, a title image
 * laid over it, and an optional round close button near the upper right whose tap runs
 * ClosingCommand. The visual tree is assembled in code on the first SizeChanged, sized from the
 * main page width, and then kept, so later size changes do not rebuild it. The property-changed
 * callbacks route new values back through the CLR setters, so the extra work there also runs when
 * values arrive by binding. That work includes updating the image source, recomputing its margin
 * and toggling the close button.
 */
using System;
using System.Windows.Input;
using WelmeVel.Core.Enumerations;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Rectangle = Xamarin.Forms.Rectangle;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeadCircleBase : ContentView
    {
        /// <summary>
        /// The change callback forwards to UpdateView, which reassigns TitleImage through its
        /// setter so the existing Image's Source also follows bound values.
        /// </summary>
        public static readonly BindableProperty TitleImageProperty = BindableProperty.Create(nameof(TitleImage),
            typeof(string), typeof(HeadCircleBase), string.Empty, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as HeadCircleBase)?.UpdateView(oldValue, newValue);
            });

        public static readonly BindableProperty TitleImagePositionProperty = BindableProperty.Create(
            nameof(TitleImagePosition),
            typeof(TitleImagePosition), typeof(HeadCircleBase), TitleImagePosition.Left, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as HeadCircleBase)?.UpdateViewPosition(oldValue, newValue);
            });

        /// <summary>
        /// Defaults to true, so the close button shows unless it is turned off.
        /// </summary>
        public static readonly BindableProperty ShowClosingIconProperty = BindableProperty.Create(
            nameof(ShowClosingIcon),
            typeof(bool), typeof(HeadCircleBase), true, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as HeadCircleBase)?.UpdateClosingIcon(oldValue, newValue);
            });

        /// <summary>
        /// Has no change callback; the command is read only when the close button is tapped, and a
        /// null command makes the tap do nothing.
        /// </summary>
        public static readonly BindableProperty ClosingCommandProperty = BindableProperty.Create(
            nameof(ClosingCommand),
            typeof(ICommand), typeof(HeadCircleBase), default(ICommand));

        /// <summary>
        /// Set at the end of the first layout build; prepareHeaderEllipse checks it so the tree is
        /// constructed only once.
        /// </summary>
        public bool isInitialized;
        private Image titleImageView;

        private View closingIcon;

        public string TitleImage
        {
            get => (string) GetValue(TitleImageProperty);
            set
            {
                SetValue(TitleImageProperty, value);

                // Before the image view exists the value is only stored; prepareTitleImage reads
                // it when it creates the view.
                if (titleImageView != null) titleImageView.Source = TitleImage;
            }
        }

        public TitleImagePosition TitleImagePosition
        {
            get => (TitleImagePosition) GetValue(TitleImagePositionProperty);
            set
            {
                SetValue(TitleImagePositionProperty, value);
                prepareTitleImage();
            }
        }

        public bool ShowClosingIcon
        {
            get => (bool) GetValue(ShowClosingIconProperty);
            set
            {
                SetValue(ShowClosingIconProperty, value);
                prepareTitleImage();
            }
        }

        public ICommand ClosingCommand
        {
            get => (ICommand) GetValue(ClosingCommandProperty);
            set => SetValue(ClosingCommandProperty, value);
        }

        public HeadCircleBase()
        {
            InitializeComponent();
            // Setting the position runs prepareTitleImage, so titleImageView already exists with a
            // Left margin before any size change builds the layout.
            TitleImagePosition = TitleImagePosition.Left;
            SizeChanged += HeadCircleDialogBase_SizeChanged;
        }

        private void UpdateView(object oldValue, object newValue)
        {
            TitleImage = newValue as string;
        }

        private void UpdateViewPosition(object oldValue, object newValue)
        {
            TitleImagePosition = (TitleImagePosition) newValue;
        }

        private void UpdateClosingIcon(object oldValue, object newValue)
        {
            ShowClosingIcon = (bool) newValue;
            // Visibility is toggled only once the close button has been built; until then
            // prepareHeaderEllipse applies the stored value when it creates the button.
            if (closingIcon != null) closingIcon.IsVisible = ShowClosingIcon;
        }

        private void HeadCircleDialogBase_SizeChanged(object sender, EventArgs e)
        {
            prepareHeaderEllipse();
        }

        private void prepareHeaderEllipse()
        {
            if (isInitialized) return;

            // All sizes come from the main page width, not from this view's own width, so the page
            // must already have been measured.
            var screenWidth = Application.Current.MainPage.Width;

            prepareTitleImage();
            closingIcon = prepareClosingImage();
            closingIcon.IsVisible = ShowClosingIcon;
            var circle = prepareCircle();

            AbsoluteLayout.SetLayoutFlags(titleImageView, AbsoluteLayoutFlags.None);
            // For a page width of 360, the title image gets absolute bounds 360 by about 130.9
            // (360 / 2.75) at the top-left corner.
            AbsoluteLayout.SetLayoutBounds(titleImageView, new Rectangle(0, 0, screenWidth, (screenWidth / 2.75)));

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0)
            };

            // Children are added in drawing order: the circle at the back, then the title image,
            // then the close button on top.
            stackLayout.Children.Add(new AbsoluteLayout
            {
                Children =
                {
                    circle,
                    titleImageView,
                    closingIcon
                }
            });
            Content = stackLayout;

            isInitialized = true;
        }

        private void prepareTitleImage()
        {
            // For the Top position, a negative top margin equal to the OS status bar height pulls
            // the image upward; otherwise the top margin is 0. Side margins are fixed at 30.
            var adjustForTopImages = TitleImagePosition == TitleImagePosition.Top ? -1 * App.OsStatusBarHeight : 0;
            var titleImageMargin = new Thickness(30, adjustForTopImages, 30, 0);
            // Source is set only when the view is created; later changes reach it through the
            // TitleImage setter.
            if (titleImageView == null)
                titleImageView = new Image {Margin = titleImageMargin, Source = TitleImage};
            else
                titleImageView.Margin = titleImageMargin;
        }

        private View prepareClosingImage()
        {
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += ClosingTap_Tapped;

            var closingButtonBackground = new Ellipse
            {
                HeightRequest = 32,
                WidthRequest = 32,
                Fill = Brush.White,
                StrokeThickness = 0
            };

            var closingButton = new Image
            {
                HeightRequest = 16,
                WidthRequest = 16,
                Source = ImageSource.FromFile("closing_cross.png")
            };

            var layout = new AbsoluteLayout
            {
                HeightRequest = 32,
                WidthRequest = 32
            };

            // PositionProportional makes 0.5, 0.5 centre the 16-unit cross inside the 32-unit
            // white disc while its size stays absolute.
            AbsoluteLayout.SetLayoutFlags(closingButton, AbsoluteLayoutFlags.PositionProportional);

            AbsoluteLayout.SetLayoutBounds(closingButton,
                new Rectangle(0.5, 0.5, 16, 16));

            layout.Children.Add(closingButtonBackground);
            layout.Children.Add(closingButton);
            layout.GestureRecognizers.Add(closeTap);

            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.PositionProportional);

            // With proportional position and absolute size, .9 and .1 place the 32 by 32 button
            // near the top-right of the parent AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(layout,
                new Rectangle(.9, .1, 32, 32));

            return layout;
        }

        private void ClosingTap_Tapped(object sender, EventArgs e)
        {
            ClosingCommand?.Execute(null);
        }

        private Ellipse prepareCircle()
        {
            var screenWidth = Application.Current.MainPage.Width;
            var backGroundColor = getCircleBackgroundColor();
            // The diameter is 1.2 times the page width, and the negative margins shift the circle
            // left by a tenth of the width and up by width / 1.25. For width 360 this gives a 432
            // circle moved 36 left and 288 up, so only its lower 144 units show and it overhangs
            // each side by 36.
            var circle = new Ellipse
            {
                WidthRequest = screenWidth * 1.2,
                HeightRequest = screenWidth * 1.2,
                Fill = backGroundColor,
                Margin = new Thickness(screenWidth * -0.1, (screenWidth / -1.25), 0, 0),
                StrokeThickness = 0
            };

            return circle;
        }

        private Brush getCircleBackgroundColor()
        {
            // The resource must hold a Color for the cast to succeed; if it holds null, a
            // SolidColorBrush with its default colour is returned instead.
            var brushColor = Application.Current.Resources["ObDialogCircleBackground"];
            var backGround = new SolidColorBrush();

            if (brushColor != null)
                backGround = new SolidColorBrush((Color) brushColor);

            return backGround;
        }
    }
}
