using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBScrollView : ScrollView
    {
    }

    public enum OBLabelType
    {
        Body,
        Subtitle
    }

    /// <summary>
    /// A label whose Type sets the corporate font size.
    /// </summary>
    public class OBLabel : Label
    {
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(
            nameof(Type), typeof(OBLabelType), typeof(OBLabel), OBLabelType.Body,
            propertyChanged: (bindable, oldValue, newValue) => ((OBLabel)bindable).ApplyType());

        public OBLabel()
        {
            ApplyType();
        }

        public OBLabelType Type
        {
            get => (OBLabelType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        private void ApplyType()
        {
            FontSize = Type == OBLabelType.Subtitle ? 18 : 14;
            FontAttributes = Type == OBLabelType.Subtitle ? FontAttributes.Bold : FontAttributes.None;
        }
    }

    public class OBButton : Button
    {
        public OBButton()
        {
            FontSize = OBCorporateStandards.DefaultButtonFontSize;
        }
    }

    public enum OBTextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum ObLineBreakMode
    {
        NoWrap,
        WordWrap
    }

    /// <summary>
    /// A button drawn as plain text.
    /// </summary>
    public class OBTextButton : Button
    {
        public OBTextButton()
        {
            BackgroundColor = Color.Transparent;
        }

        public OBTextAlignment TextAlignment { get; set; }

        public ObLineBreakMode LineBreakMode { get; set; }
    }

    /// <summary>
    /// A switch that runs Command with its new state when it is toggled.
    /// </summary>
    public class ObCommandSwitch : Switch
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(ObCommandSwitch));

        public ObCommandSwitch()
        {
            Toggled += (sender, e) =>
            {
                if (Command?.CanExecute(e.Value) == true)
                {
                    Command.Execute(e.Value);
                }
            };
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }

    public class OBFloatingEntry : Entry
    {
    }

    /// <summary>
    /// An image that acts as a button: a touch raises ClickStarts, its end raises Clicked.
    /// </summary>
    public class ImageStateButton : Image
    {
        public ImageStateButton()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                ClickStarts?.Invoke(this, EventArgs.Empty);
                OnTouchEnded(0, 0);
            };
            GestureRecognizers.Add(tap);
        }

        public event EventHandler Clicked;

        public event EventHandler ClickStarts;

        public virtual void OnTouchEnded(int x, int y)
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
