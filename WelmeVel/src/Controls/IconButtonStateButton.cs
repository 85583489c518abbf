using Xamarin.Forms;

namespace WelmeVel.Controls
{
    /// <summary>
    /// A button with an icon-font glyph beside its text, drawn solid or bordered in the primary
    /// colour.
    /// </summary>
    public class IconButtonStateButton : Button
    {
        public static readonly BindableProperty ButtonStateProperty = BindableProperty.Create(
            nameof(ButtonState), typeof(IconButtonState), typeof(IconButtonStateButton), IconButtonState.Solid, propertyChanged: OnLookChanged);

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            nameof(Icon), typeof(string), typeof(IconButtonStateButton), null, propertyChanged: OnLookChanged);

        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(
            nameof(IconSize), typeof(double), typeof(IconButtonStateButton), 16d, propertyChanged: OnLookChanged);

        public static readonly BindableProperty TextAndIconColorProperty = BindableProperty.Create(
            nameof(TextAndIconColor), typeof(Color), typeof(IconButtonStateButton), Color.Default, propertyChanged: OnLookChanged);

        public static readonly BindableProperty PrimaryColorProperty = BindableProperty.Create(
            nameof(PrimaryColor), typeof(Color), typeof(IconButtonStateButton), Color.Default, propertyChanged: OnLookChanged);

        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(
            nameof(Spacing), typeof(double), typeof(IconButtonStateButton), 10d, propertyChanged: OnLookChanged);

        public IconButtonState ButtonState
        {
            get => (IconButtonState)GetValue(ButtonStateProperty);
            set => SetValue(ButtonStateProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public Color TextAndIconColor
        {
            get => (Color)GetValue(TextAndIconColorProperty);
            set => SetValue(TextAndIconColorProperty, value);
        }

        public Color PrimaryColor
        {
            get => (Color)GetValue(PrimaryColorProperty);
            set => SetValue(PrimaryColorProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (IconButtonStateButton)bindable;
            var bordered = button.ButtonState == IconButtonState.Bordered;
            button.BackgroundColor = bordered ? Color.Transparent : button.PrimaryColor;
            button.BorderColor = button.PrimaryColor;
            button.BorderWidth = bordered ? 1 : 0;
            button.TextColor = button.TextAndIconColor;
            button.ContentLayout = new ButtonContentLayout(ButtonContentLayout.ImagePosition.Left, button.Spacing);
            button.ImageSource = string.IsNullOrEmpty(button.Icon)
                ? null
                : new FontImageSource { FontFamily = "icons", Glyph = button.Icon, Color = button.TextAndIconColor, Size = button.IconSize };
        }
    }
}
