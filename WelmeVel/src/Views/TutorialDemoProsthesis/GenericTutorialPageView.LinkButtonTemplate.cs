/*
 * Builds the view for one tutorial page in code. It has a header with a closing icon, a bound
 * title, a list of content paragraphs rendered through a template selector, and a row with an info
 * icon and text that ends in a tappable underlined link. LoadDataTemplate creates new elements on
 * each call. Its bindings resolve against the item's BindingContext, except the close command,
 * which is bound to the app's ViewModelLocator. Styles and colors come from FindResource, which
 * searches parentValues first and then application resources, so parentValues must be set before
 * loading for its resources to take precedence.
 */
namespace WelmeVel.Views.TutorialDemoProsthesis
{
    using global::Xamarin.Forms;

    public partial class GenericTutorialPageView : BasicView
    {
        private sealed partial class LinkButtonTemplateLoader
        {
            /// <summary>
            /// Elements whose Resources dictionaries FindResource searches, in array order, before
            /// falling back to application resources; the first match wins, and null skips straight
            /// to the application lookup.
            /// </summary>
            internal object[] parentValues;
            internal object root;

            internal object LoadDataTemplate()
            {
                var controlFontImageSource = new global::Xamarin.Forms.FontImageSource();
                var pageMainStackLayout = new global::Xamarin.Forms.StackLayout();

                // The name scope is attached to the outer layout so the icon source can be found
                // by the name "controlFontImageSource" within this tree; StyleId is set to that
                // name only when nothing has set it already.
                var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(pageMainStackLayout, nameScope);
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("controlFontImageSource", controlFontImageSource);
                if (controlFontImageSource.StyleId == null)
                {
                    controlFontImageSource.StyleId = "controlFontImageSource";
                }

                pageMainStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                pageMainStackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                pageMainStackLayout.Spacing = 20.0;

                var tutorialPageHeader = new global::WelmeVel.Controls.HeadCircleBase();
                tutorialPageHeader.SetBinding(global::WelmeVel.Controls.HeadCircleBase.TitleImageProperty, new Binding("TitleImage"));
                tutorialPageHeader.SetValue(global::WelmeVel.Controls.HeadCircleBase.TitleImagePositionProperty, global::WelmeVel.Core.Enumerations.TitleImagePosition.Center);
                tutorialPageHeader.SetValue(global::WelmeVel.Controls.HeadCircleBase.ShowClosingIconProperty, true);
                // The explicit source makes this path resolve against ViewModelLocator rather than
                // the item's BindingContext, so the close command comes from its
                // GenericTutorialViewModel.ClosePageCommand.
                tutorialPageHeader.SetBinding(global::WelmeVel.Controls.HeadCircleBase.ClosingCommandProperty,
                    new Binding("GenericTutorialViewModel.ClosePageCommand", source: global::WelmeVel.App.ViewModelLocator));
                pageMainStackLayout.Children.Add(tutorialPageHeader);

                var demoTextStackLayout = new global::Xamarin.Forms.StackLayout();
                demoTextStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                demoTextStackLayout.Margin = new Thickness(36, 0);
                demoTextStackLayout.Spacing = 10.0;

                var demoTextTitle = new global::Xamarin.Forms.Label();
                demoTextTitle.HorizontalOptions = LayoutOptions.Center;
                demoTextTitle.HorizontalTextAlignment = TextAlignment.Center;
                demoTextTitle.SetBinding(global::Xamarin.Forms.Label.TextProperty, new Binding("Title"));
                // FindResource yields null for a missing key, and the cast then leaves the label
                // with no style.
                demoTextTitle.Style = (global::Xamarin.Forms.Style)FindResource("HeadlineLabelStyle2");
                demoTextTitle.LineBreakMode = LineBreakMode.WordWrap;
                demoTextStackLayout.Children.Add(demoTextTitle);

                var demoTextContentStackLayout = new global::Xamarin.Forms.StackLayout();
                // BindableLayout creates one child per entry of ContentText, and the selector set
                // on the next line picks the template for each entry.
                demoTextContentStackLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ContentText"));
                demoTextContentStackLayout.SetValue(BindableLayout.ItemTemplateSelectorProperty, FindResource("FormattedBoldTextTemplateSelector"));
                demoTextContentStackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                demoTextStackLayout.Children.Add(demoTextContentStackLayout);

                var demoTextInfoIconStackLayout = new global::Xamarin.Forms.StackLayout();
                demoTextInfoIconStackLayout.Orientation = StackOrientation.Horizontal;
                demoTextInfoIconStackLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
                demoTextInfoIconStackLayout.VerticalOptions = LayoutOptions.StartAndExpand;
                // The whole info row, icon and text together, is hidden when InfoIconTextExist is
                // false.
                demoTextInfoIconStackLayout.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new Binding("InfoIconTextExist"));
                demoTextInfoIconStackLayout.Spacing = 10.0;

                var demoTextInfoIconImage = new global::Xamarin.Forms.Image();
                demoTextInfoIconImage.VerticalOptions = LayoutOptions.Start;
                demoTextInfoIconImage.HeightRequest = 20.0;
                demoTextInfoIconImage.WidthRequest = 20.0;
                // Both the icon and the label are Start-aligned, so this 5-unit top margin shifts
                // the 20-unit icon down relative to the first line of text.
                demoTextInfoIconImage.Margin = new Thickness(0, 5, 0, 0);

                controlFontImageSource.FontFamily = "icons";
                controlFontImageSource.Glyph = global::WelmeVel.Resources.Fonts.TalvoraIcons.Info;
                // ObPrimary must resolve to a Color: a missing key returns null, and this unboxing
                // cast would then throw.
                controlFontImageSource.Color = (Color)FindResource("ObPrimary");
                controlFontImageSource.Size = 20.0;
                demoTextInfoIconImage.Source = controlFontImageSource;
                demoTextInfoIconStackLayout.Children.Add(demoTextInfoIconImage);

                var demoTextInfoIconTextLabel = new global::Xamarin.Forms.Label();
                demoTextInfoIconTextLabel.Style = (global::Xamarin.Forms.Style)FindResource("PlainText");
                demoTextInfoIconTextLabel.FontSize = 16.0;
                demoTextInfoIconTextLabel.VerticalOptions = LayoutOptions.Start;
                demoTextInfoIconTextLabel.VerticalTextAlignment = TextAlignment.Start;

                // The label text is InfoIconText, a space, then LinkButtonText; for example, "Need
                // help?" and "Contact us" render as "Need help? Contact us" with only the second
                // part underlined.
                var formattedText = new FormattedString();

                var infoIconTextSpan = new Span();
                infoIconTextSpan.SetBinding(Span.TextProperty, new Binding("InfoIconText"));
                formattedText.Spans.Add(infoIconTextSpan);

                var spacerSpan = new Span { Text = " " };
                formattedText.Spans.Add(spacerSpan);

                var linkSpan = new Span();
                linkSpan.SetBinding(Span.TextProperty, new Binding("LinkButtonText"));
                linkSpan.TextDecorations = TextDecorations.Underline;
                linkSpan.TextColor = (Color)FindResource("LifeLongBlue");

                // The recognizer sits on the link span alone, so only taps on the link text run
                // LinkButtonCommand.
                var linkTapGestureRecognizer = new TapGestureRecognizer();
                linkTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("LinkButtonCommand"));
                linkSpan.GestureRecognizers.Add(linkTapGestureRecognizer);
                formattedText.Spans.Add(linkSpan);

                demoTextInfoIconTextLabel.FormattedText = formattedText;
                demoTextInfoIconStackLayout.Children.Add(demoTextInfoIconTextLabel);

                demoTextStackLayout.Children.Add(demoTextInfoIconStackLayout);
                pageMainStackLayout.Children.Add(demoTextStackLayout);

                // The outer layout is the root of the built tree and the only object the caller
                // receives.
                return pageMainStackLayout;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or whose Resources is null, are
                        // skipped instead of failing the search.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                // The null-conditional guards against there being no current Application.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                // A miss in every dictionary returns null, and the callers' casts decide what that
                // means.
                return null;
            }
        }
    }
}
