using Xamarin.Forms;

namespace WelmeVel.Controls
{
    /// <summary>
    /// A button drawn either solid (filled with the primary colour, text in the secondary colour)
    /// or outlined (primary-coloured border and text on the secondary colour).
    /// </summary>
    public class AlterableSolidityStateButton : Button
    {
        public static readonly BindableProperty IsSolidProperty = BindableProperty.Create(
            nameof(IsSolid), typeof(bool), typeof(AlterableSolidityStateButton), true, propertyChanged: OnLookChanged);

        public static readonly BindableProperty PrimaryColorProperty = BindableProperty.Create(
            nameof(PrimaryColor), typeof(Color), typeof(AlterableSolidityStateButton), Color.Default, propertyChanged: OnLookChanged);

        public static readonly BindableProperty SecondaryColorProperty = BindableProperty.Create(
            nameof(SecondaryColor), typeof(Color), typeof(AlterableSolidityStateButton), Color.White, propertyChanged: OnLookChanged);

        public bool IsSolid
        {
            get => (bool)GetValue(IsSolidProperty);
            set => SetValue(IsSolidProperty, value);
        }

        public Color PrimaryColor
        {
            get => (Color)GetValue(PrimaryColorProperty);
            set => SetValue(PrimaryColorProperty, value);
        }

        public Color SecondaryColor
        {
            get => (Color)GetValue(SecondaryColorProperty);
            set => SetValue(SecondaryColorProperty, value);
        }

        private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (AlterableSolidityStateButton)bindable;
            button.BackgroundColor = button.IsSolid ? button.PrimaryColor : button.SecondaryColor;
            button.TextColor = button.IsSolid ? button.SecondaryColor : button.PrimaryColor;
            button.BorderColor = button.PrimaryColor;
            button.BorderWidth = button.IsSolid ? 0 : 1;
        }
    }
}
