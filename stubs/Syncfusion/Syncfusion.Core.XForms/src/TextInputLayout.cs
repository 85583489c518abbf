// Stand-in for Syncfusion.XForms.TextInputLayout: the input view with its hint, and the error text below it while HasError.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty = BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null, propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Arrange());
        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout), null, propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Arrange());
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout), null, propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Arrange());
        public static readonly BindableProperty HasErrorProperty = BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false, propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Arrange());
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty = BindableProperty.Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false);
        public static readonly BindableProperty InputViewPaddingProperty = BindableProperty.Create(nameof(InputViewPadding), typeof(Thickness), typeof(SfTextInputLayout), default(Thickness));
        public static readonly BindableProperty ContainerBackgroundColorProperty = BindableProperty.Create(nameof(ContainerBackgroundColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);
        public static readonly BindableProperty ErrorColorProperty = BindableProperty.Create(nameof(ErrorColor), typeof(Color), typeof(SfTextInputLayout), Color.Red, propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Arrange());
        public static readonly BindableProperty FocusedColorProperty = BindableProperty.Create(nameof(FocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);
        public static readonly BindableProperty UnfocusedColorProperty = BindableProperty.Create(nameof(UnfocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        private readonly TextInputErrorLabel errorLabel = new TextInputErrorLabel();

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public bool EnablePasswordVisibilityToggle { get => (bool)GetValue(EnablePasswordVisibilityToggleProperty); set => SetValue(EnablePasswordVisibilityToggleProperty, value); }
        public Thickness InputViewPadding { get => (Thickness)GetValue(InputViewPaddingProperty); set => SetValue(InputViewPaddingProperty, value); }
        public Color ContainerBackgroundColor { get => (Color)GetValue(ContainerBackgroundColorProperty); set => SetValue(ContainerBackgroundColorProperty, value); }
        public Color ErrorColor { get => (Color)GetValue(ErrorColorProperty); set => SetValue(ErrorColorProperty, value); }
        public Color FocusedColor { get => (Color)GetValue(FocusedColorProperty); set => SetValue(FocusedColorProperty, value); }
        public Color UnfocusedColor { get => (Color)GetValue(UnfocusedColorProperty); set => SetValue(UnfocusedColorProperty, value); }

        private void Arrange()
        {
            // The hint shows as the placeholder of the input view's entry.
            var entry = FirstEntry(InputView);
            if (entry != null) entry.Placeholder = Hint;
            errorLabel.Text = ErrorText;
            errorLabel.TextColor = ErrorColor;
            errorLabel.IsVisible = HasError && !string.IsNullOrEmpty(ErrorText);
            if (InputView == null) { Content = null; return; }
            if (Content is StackLayout layout && layout.Children.Count == 2 && layout.Children[0] == InputView) return;
            Content = new StackLayout { Spacing = 0, Children = { InputView, errorLabel } };
        }

        private static Entry FirstEntry(Element element)
        {
            if (element == null || element is Entry) return element as Entry;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var entry = FirstEntry(child);
                if (entry != null) return entry;
            }
            return null;
        }
    }


    /// <summary>The label that shows the error text.</summary>
    public class TextInputErrorLabel : Label
    {
    }
}
