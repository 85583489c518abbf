using Xamarin.Forms;

namespace WelmeVel.Controls
{
    /// <summary>
    /// List row of an organisation invitation: name, state and an arrow while it can be opened.
    /// </summary>
    public class InvitationViewCell : ViewCell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(InvitationViewCell), null, propertyChanged: (b, o, n) => ((InvitationViewCell)b).textLabel.Text = (string)n);

        public static readonly BindableProperty DetailTextProperty = BindableProperty.Create(
            nameof(DetailText), typeof(string), typeof(InvitationViewCell), null, propertyChanged: (b, o, n) => ((InvitationViewCell)b).detailLabel.Text = (string)n);

        public static readonly BindableProperty ShowArrowProperty = BindableProperty.Create(
            nameof(ShowArrow), typeof(bool), typeof(InvitationViewCell), true, propertyChanged: (b, o, n) => ((InvitationViewCell)b).arrowLabel.IsVisible = (bool)n);

        private readonly Label textLabel = new Label();
        private readonly Label detailLabel = new Label();
        private readonly Label arrowLabel = new Label { Text = ">", HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.Center };

        public InvitationViewCell()
        {
            textLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTitle");
            detailLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemSubTitle");
            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { new StackLayout { Spacing = 0, Children = { textLabel, detailLabel } }, arrowLabel }
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string DetailText
        {
            get => (string)GetValue(DetailTextProperty);
            set => SetValue(DetailTextProperty, value);
        }

        public bool ShowArrow
        {
            get => (bool)GetValue(ShowArrowProperty);
            set => SetValue(ShowArrowProperty, value);
        }
    }
}
