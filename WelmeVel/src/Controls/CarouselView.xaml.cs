/*
 * Drives a row of indicator glyphs, one Span of the controlIndicators label per item, for the
 * inner controlCarouselViewContent. Setting ItemsSource rebuilds the spans with the first one
 * selected. Each position change from the inner control unmarks the span at the stored
 * currentPosition and marks the span at the new Position. Binding context changes are copied onto
 * each item. "Renderer" property changes alternate between arming the isAlive flag and tearing
 * down the registered Childs and the inner control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselView : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// BULLET is also the selected glyph for the Circle shape.
        /// </summary>
        private static readonly string BULLET = "●";
        private static readonly string SQUARE = "■";
        private static readonly string CIRCLE = "○";

        /// <summary>
        /// Index of the span currently drawn as selected; it must stay below the span count because
        /// CarouselViewContent_PositionSelected indexes Spans with it.
        /// </summary>
        private int currentPosition = 0;

        /// <summary>
        /// The first "Renderer" change only sets this; the next one runs the teardown and clears it
        /// again.
        /// </summary>
        private bool isAlive = false;

        /// <summary>
        /// Filled by CarouselViewDataTemplate items as they are sized, and emptied during teardown.
        /// </summary>
        internal IList<CarouselViewDataTemplate> Childs = new List<CarouselViewDataTemplate>();

        public CarouselView()
        {
            InitializeComponent();
            this.BindingContextChanged += CarouselView_BindingContextChanged;
            // This must follow InitializeComponent, which creates controlCarouselViewContent.
            this.controlCarouselViewContent.PositionChanged += CarouselViewContent_PositionChanged;
            this.PropertyChanged += CarouselView_PropertyChanged;
        }

        private void CarouselViewContent_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // The event args are rewrapped, but the handler reads Position from the inner control
            // rather than from them.
            this.CarouselViewContent_PositionSelected(sender, new SelectedPositionChangedEventArgs(e.CurrentPosition));
        }

        /// <summary>
        /// A null newValue returns early and leaves the previous spans in place. Otherwise
        /// currentPosition is reset to 0 to match the newly selected first span.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CarouselView item = (CarouselView)bindable;

            if (item != null && newValue != null)
            {
                item.controlIndicators.FormattedText?.Spans.Clear();
                item.controlIndicators.FormattedText = new FormattedString();
                item.currentPosition = 0;
                // The value is used both as IEnumerable and as non-generic IList. Because IndexOf
                // returns the first match, a repeated first item also gets the selected look. For
                // example, three items with the Bullet shape give ●●●, with the first colored
                // 808080 and the others C0C0C0 under the defaults.
                foreach (CarouselViewDataTemplate child in (IEnumerable<CarouselViewDataTemplate>)newValue)
                {
                    item.controlIndicators.FormattedText.Spans.Add(new Span()
                    {
                        Text = item.GetIndicatorShape(((System.Collections.IList)newValue).IndexOf(child) == 0),
                        ForegroundColor = item.GetIndicatorShapeColor(((System.Collections.IList)newValue).IndexOf(child) == 0),
                        FontSize = 28
                    });
                }
            }
        }

        /// <summary>
        /// Bullet is the default shape.
        /// </summary>
        public enum IndicatorShapes { Bullet, Square, Circle }

        public IEnumerable<CarouselViewDataTemplate> ItemsSource
        {
            get
            {
                return (IEnumerable<CarouselViewDataTemplate>)GetValue(ItemsSourceProperty);
            }
            set
            {
                this.SetValue(CarouselView.ItemsSourceProperty, value);
            }
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
           typeof(IEnumerable<CarouselViewDataTemplate>),
           typeof(CarouselView),
           null,
           BindingMode.OneWay,
           propertyChanged: OnItemsSourceChanged);

        public Color IndicatorColor
        {
            get
            {
                return (Color)GetValue(IndicatorColorProperty);
            }
            set
            {
                this.SetValue(CarouselView.IndicatorColorProperty, value);
            }
        }

        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor),
           typeof(Color),
           typeof(CarouselView),
           Color.FromHex("C0C0C0"));

        public Color CurrentPositionIndicatorColor
        {
            get
            {
                return (Color)GetValue(CurrentPositionIndicatorColorProperty);
            }
            set
            {
                this.SetValue(CarouselView.CurrentPositionIndicatorColorProperty, value);
            }
        }

        public static readonly BindableProperty CurrentPositionIndicatorColorProperty = BindableProperty.Create(nameof(CurrentPositionIndicatorColor),
           typeof(Color),
           typeof(CarouselView),
           Color.FromHex("808080"));

        public CarouselView.IndicatorShapes IndicatorShape
        {
            get
            {
                return (CarouselView.IndicatorShapes)GetValue(IndicatorShapeProperty);
            }
            set
            {
                this.SetValue(CarouselView.IndicatorShapeProperty, value);
            }
        }

        public static readonly BindableProperty IndicatorShapeProperty = BindableProperty.Create(nameof(IndicatorShape),
           typeof(CarouselView.IndicatorShapes),
           typeof(CarouselView),
           CarouselView.IndicatorShapes.Bullet);

        public bool ShowIndicators
        {
            get
            {
                return (bool)GetValue(ShowIndicatorsProperty);
            }
            set
            {
                this.SetValue(CarouselView.ShowIndicatorsProperty, value);
            }
        }

        public static readonly BindableProperty ShowIndicatorsProperty = BindableProperty.Create(nameof(ShowIndicators),
           typeof(bool),
           typeof(CarouselView),
           false);

        /// <summary>
        /// The old span is unmarked before the new one is marked, so when both indices are equal
        /// the span ends up selected. For example, moving from 0 to 2 resets span 0, marks span 2
        /// and stores 2.
        /// </summary>
        private void CarouselViewContent_PositionSelected(object sender, SelectedPositionChangedEventArgs e)
        {
            this.controlIndicators.FormattedText.Spans[this.currentPosition].Text = GetIndicatorShape(false);
            this.controlIndicators.FormattedText.Spans[this.currentPosition].ForegroundColor = GetIndicatorShapeColor(false);

            this.controlIndicators.FormattedText.Spans[this.controlCarouselViewContent.Position].Text = GetIndicatorShape(true);
            this.controlIndicators.FormattedText.Spans[this.controlCarouselViewContent.Position].ForegroundColor = GetIndicatorShapeColor(true);

            this.currentPosition = this.controlCarouselViewContent.Position;
        }

        /// <summary>
        /// Items only receive the context here, so items from a later ItemsSource keep theirs until
        /// the next context change.
        /// </summary>
        private void CarouselView_BindingContextChanged(object sender, EventArgs e)
        {
            CarouselView item = (CarouselView)sender;

            if (item != null && item.ItemsSource != null)
            {
                foreach (CarouselViewDataTemplate child in item.ItemsSource)
                {
                    child.BindingContext = item.BindingContext;
                }
            }
        }

        private void CarouselView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // All other property changes are ignored.
            if (e.PropertyName == "Renderer")
            {
                if (!this.isAlive)
                {
                    this.isAlive = true;
                    return;
                }

                if (this.controlCarouselViewContent != null)
                {
                    this.controlCarouselViewContent.PositionChanged -= CarouselViewContent_PositionChanged;
                }

                CarouselView item = (CarouselView)sender;

                // Each item's children are cleared and its slot nulled before the list itself is
                // emptied.
                for (int i = 0; i < item.Childs.Count; i++)
                {
                    item.Childs[i].Children.Clear();
                    item.Childs[i] = null;
                }
                item.Childs.Clear();
                if (this.controlCarouselViewContent != null)
                {
                    this.controlCarouselViewContent.ItemsSource = null;
                }
                // Nulling the field makes the null checks above skip the inner control on a later
                // teardown.
                this.controlCarouselViewContent = null;

                this.isAlive = false;
            }
        }

        /// <summary>
        /// Square always gives ■. Circle gives ● when selected and ○ otherwise. Bullet, or any
        /// other value, gives ●.
        /// </summary>
        private string GetIndicatorShape(bool selected = false)
        {
            switch (this.IndicatorShape)
            {
                case CarouselView.IndicatorShapes.Square:
                    return SQUARE;
                case CarouselView.IndicatorShapes.Circle:
                    return @selected ? BULLET : CIRCLE;
                default:
                    return BULLET;
            }
        }

        /// <summary>
        /// For Circle, the selection is shown by the glyph alone, so the color stays
        /// IndicatorColor. Other shapes show the selection by color.
        /// </summary>
        private Color GetIndicatorShapeColor(bool selected = false)
        {
            switch (this.IndicatorShape)
            {
                case CarouselView.IndicatorShapes.Circle:
                    return this.IndicatorColor;
                default:
                    return @selected ? CurrentPositionIndicatorColor : IndicatorColor;
            }
        }
    }
}
