/*
 * Builds in code the visual tree for one tutorial item: a head circle on top, then a scrollable
 * column holding a title, a list of content text entries and an optional info row. Item-specific
 * values come from bindings to TutorialItemModel property names, which resolve against each item's
 * binding context. Only the closing command is bound to an explicit source, the app's
 * ViewModelLocator. DefaultTemplateLoader casts its root to this view and calls
 * LoadTutorialItemTemplate, which builds a fresh set of controls on every call.
 */
using WelmeVel.Controls;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Models;
using WelmeVel.Extensions.Logging;
using WelmeVel.Resources.Fonts;
using Xamarin.Forms;

namespace WelmeVel.Views.TutorialDemoProsthesis
{
    /// <summary>
    /// Generic Tutorial view
    /// </summary>
    public partial class GenericTutorialPageView : BasicView
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GenericTutorialPageView()
        {
            // The log entry is written before InitializeComponent, so it still appears if
            // initialization throws.
            Logger.LogInformational("GenericTutorialPageView: InitializeComponent()");
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds the default item template of the rotator.
        /// </summary>
        private sealed class DefaultTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Must hold a GenericTutorialPageView: LoadDataTemplate casts it directly, so any
            /// other type throws InvalidCastException and null throws NullReferenceException.
            /// </summary>
            internal object root;

            internal object LoadDataTemplate() => ((GenericTutorialPageView)root).LoadTutorialItemTemplate();
        }

        /// <summary>
        /// Creates the layout of a single tutorial item
        /// </summary>
        private object LoadTutorialItemTemplate()
        {
            var headCircle = new HeadCircleBase()
            {
                TitleImagePosition = TitleImagePosition.Center,
                ShowClosingIcon = true
            };
            // A path with no source resolves against the item's binding context, so each item
            // shows its own TitleImage.
            headCircle.SetBinding(HeadCircleBase.TitleImageProperty, nameof(TutorialItemModel.TitleImage));
            // The explicit source makes this path resolve on App.ViewModelLocator instead of the
            // item, so every item shares the same ClosePageCommand.
            headCircle.SetBinding(HeadCircleBase.ClosingCommandProperty, new Binding("GenericTutorialViewModel.ClosePageCommand", source: App.ViewModelLocator));

            // Styles are read by key from the application resources, so a missing key throws when
            // the template is built.
            var titleLabel = new Label()
            {
                Style = (Style)Application.Current.Resources["HeadlineLabelStyle2"],
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(TutorialItemModel.Title));

            var contentTextLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Each entry of ContentText becomes one child of this layout; the selector set below
            // picks the template for each entry.
            contentTextLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(TutorialItemModel.ContentText));
            BindableLayout.SetItemTemplateSelector(contentTextLayout, (DataTemplateSelector)Application.Current.Resources["FormattedBoldTextTemplateSelector"]);

            var infoLabel = new Label()
            {
                Style = (Style)Application.Current.Resources["PlainText"],
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("16"),
            };
            infoLabel.SetBinding(Label.TextProperty, nameof(TutorialItemModel.InfoIconText));

            var infoLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10,
                Children =
                {
                    new Image()
                    {
                        // The icon sits at the top of the row and is pushed down by a 5-unit top
                        // margin, so it stays at the top when the label wraps onto several lines.
                        VerticalOptions = LayoutOptions.Start,
                        HeightRequest = 20,
                        WidthRequest = 20,
                        Margin = new Thickness(0, 5, 0, 0),
                        Source = new FontImageSource()
                        {
                            StyleId = "controlFontImageSource",
                            FontFamily = "icons",
                            Glyph = TalvoraIcons.Info,
                            Color = (Color)Application.Current.Resources["ObPrimary"],
                            Size = (double)new FontSizeConverter().ConvertFromInvariantString("20"),
                        }
                    },
                    infoLabel,
                }
            };
            // When InfoIconTextExist is false, the whole row is hidden, icon included.
            infoLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(TutorialItemModel.InfoIconTextExist));

            // The head circle sits outside the ScrollView, so only the title, content and info row
            // scroll. The inner Thickness(36, 0) gives a 36-unit margin on the left and right and
            // none on the top and bottom.
            return new StackLayout
            {
                Spacing = 20,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    headCircle,
                    new ScrollView()
                    {
                        Content = new StackLayout()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(36, 0),
                            Spacing = 10,
                            Children =
                            {
                                titleLabel,
                                contentTextLayout,
                                infoLayout,
                            }
                        }
                    },
                }
            };
        }
    }
}
