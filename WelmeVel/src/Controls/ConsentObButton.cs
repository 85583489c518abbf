/*
 * Styles a button for consent screens. The bindable ButtonType selects one of three looks: solid
 * green, white with a green border, or light grey. Enabling or disabling the button then adjusts
 * that look. Type changes go through the property-changed callback into SetButtonTypeVisuals, and
 * IsEnabled changes are caught in OnPropertyChanged and passed to SetIsEnabledVisuals.
 */
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;
using Helper = MELTAZA.LANLEBEX.StandardControls.Helper;

namespace WelmeVel.Controls
{
    public class ConsentObButton : Button
    {
        /// <summary>
        /// Hex colour used as the Grey background and also as the GreenBorder border colour while
        /// disabled.
        /// </summary>
        private const string LIGHT_GREY = "#F4F4F4";

        /// <summary>
        /// Defaults to Default and binds two-way; each change to a new value calls
        /// OnButtonTypeChanged to restyle the button.
        /// </summary>
        public static readonly BindableProperty ButtonTypeProperty = BindableProperty.Create("ButtonType",
            typeof(ConsentButtonType), typeof(ConsentObButton), ConsentButtonType.Default, BindingMode.TwoWay, null,
            OnButtonTypeChanged);

        public ConsentObButton()
        {
            CornerRadius = 0;
            FontSize = OBCorporateStandards.DefaultButtonFontSize;
            FontFamily = Helper.OnPlatform(
                OBCorporateStandards.DefaultButtonFontFamilyiOs,
                OBCorporateStandards.DefaultButtonFontFamily,
                OBCorporateStandards.DefaultButtonFontFamily);

            // The change callback does not fire for the default value, so the constructor applies
            // the Default look itself; without this a new button would lack its green background
            // and bold text.
            SetButtonTypeVisuals(ButtonType);
        }

        public ConsentButtonType ButtonType
        {
            get { return (ConsentButtonType) GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The base call runs first so other notifications still propagate; only IsEnabled
            // triggers extra styling here.
            if (propertyName == "IsEnabled")
            {
                SetIsEnabledVisuals(ButtonType, IsEnabled);
            }
        }

        private static void OnButtonTypeChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var button = (ConsentObButton) bindable;
            var buttonType = (ConsentButtonType) newvalue;

            button.SetButtonTypeVisuals(buttonType);
        }

        /// <summary>
        /// Each case sets background, text colour, border width and font weight, so switching type
        /// overwrites the previous look; Grey leaves BorderColor as it was, but its zero width
        /// hides it.
        /// </summary>
        private void SetButtonTypeVisuals(ConsentButtonType buttonType)
        {
            switch (buttonType)
            {
                case ConsentButtonType.Default:
                    BackgroundColor = OBCorporateStandards.TalvoraGreen;
                    TextColor = OBCorporateStandards.TalvoraWhite;
                    FontAttributes = FontAttributes.Bold;
                    BorderWidth = 0;
                    break;

                case ConsentButtonType.GreenBorder:
                    BackgroundColor = OBCorporateStandards.TalvoraWhite;
                    TextColor = OBCorporateStandards.TalvoraBlack;
                    BorderColor = OBCorporateStandards.TalvoraGreen;
                    BorderWidth = 1;
                    FontAttributes = FontAttributes.None;
                    break;

                case ConsentButtonType.Grey:
                    BackgroundColor = Color.FromHex(LIGHT_GREY);
                    TextColor = OBCorporateStandards.TalvoraBlack;
                    BorderWidth = 0;
                    FontAttributes = FontAttributes.None;
                    break;
            }
        }

        /// <summary>
        /// Grey has no case, so it looks the same enabled or disabled. Default dims through
        /// opacity, while GreenBorder swaps its green border for LIGHT_GREY.
        /// </summary>
        private void SetIsEnabledVisuals(ConsentButtonType buttonType, bool isEnabled)
        {
            switch (buttonType)
            {
                case ConsentButtonType.Default:
                    Opacity = IsEnabled
                        ? OBCorporateStandards.EnabledStateOpacity
                        : OBCorporateStandards.DisabledStateOpacity;
                    break;

                case ConsentButtonType.GreenBorder:
                    BorderColor = isEnabled ? OBCorporateStandards.TalvoraGreen : Color.FromHex(LIGHT_GREY);
                    break;
            }
        }
    }
}
