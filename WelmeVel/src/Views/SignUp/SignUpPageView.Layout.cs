/*
 * Builds the sign-up page's controls in code and binds their fields, consent links and buttons to
 * the SignUpViewModel from App.ViewModelLocator.
 */
using WelmeVel.Extensions;
using MELTAZA.LANLEBEX.StandardControls.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.SignUp
{
    public partial class SignUpPageView : BasicView
    {
        static string TranslateText(string key)
        {
            return (string)((IMarkupExtension)new AppTranslate { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// The converter is added to Resources first so it can be read back and shared by every
        /// validity binding.
        /// </summary>
        void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("InverseBooleanConverter", new InverseBooleanConverter());
            SetBinding(BindingContextProperty, new Binding("SignUpViewModel", source: App.ViewModelLocator));
            var inverseBooleanConverter = (IValueConverter)Resources["InverseBooleanConverter"];
            var scrollView = new MELTAZA.LANLEBEX.StandardControls.OBScrollView {
                VerticalScrollBarVisibility = Xamarin.Forms.ScrollBarVisibility.Never
            };
            var contentGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var closeView = new Xamarin.Forms.AbsoluteLayout {
                Children = {
                    new Xamarin.Forms.Image {
                        Source = new Xamarin.Forms.FontImageSource {
                            FontFamily = "icons",
                            Glyph = WelmeVel.Resources.Fonts.TalvoraIcons.Cross,
                            Color = (Xamarin.Forms.Color)App.Current.Resources ["DarkGray"],
                            Size = 20.0
                        },
                        Margin = 0.0
                    }
                },
                HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
                BackgroundColor = Xamarin.Forms.Color.White,
                Padding = new Xamarin.Forms.Thickness(0.0, 10.0, 0.0, 0.0)
            };
            Grid.SetRow(closeView, 0);
            Grid.SetColumn(closeView, 1);
            var closeTapGestureRecognizer = new TapGestureRecognizer();
            closeTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClosePageCommand"));
            closeView.GestureRecognizers.Add(closeTapGestureRecognizer);
            contentGrid.Children.Add(closeView);
            var nameStack = new Xamarin.Forms.StackLayout {
                VerticalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand,
                BackgroundColor = Xamarin.Forms.Color.White,
                Spacing = 5,
                Padding = new Xamarin.Forms.Thickness(0, 20, 0, 5)
            };
            Grid.SetRow(nameStack, 1);
            Grid.SetColumn(nameStack, 0);
            Grid.SetColumnSpan(nameStack, 2);
            var loginLabel = new Label {
                Text = TranslateText("registration_title"),
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Xamarin.Forms.Style)App.Current.Resources ["HeadlineLabelStyle2"]
            };
            nameStack.Children.Add(loginLabel);
            var seeMoreStack = new Xamarin.Forms.StackLayout {
                Spacing = 5
            };
            var questionMarkStack = new Xamarin.Forms.StackLayout {
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Spacing = 10,
                Margin = new Xamarin.Forms.Thickness(0, 5, 0, 20),
            };
            var questionMarkImage = new Xamarin.Forms.Image {
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                Source = new Xamarin.Forms.FontImageSource {
                    FontFamily = "icons",
                    Glyph = WelmeVel.Resources.Fonts.TalvoraIcons.ExternalLink,
                    Color = (Xamarin.Forms.Color)App.Current.Resources ["DarkGray"],
                    Size = 14
                }
            };
            var questionMarkTapGestureRecognizer = new Xamarin.Forms.TapGestureRecognizer();
            questionMarkTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowNewFeaturesCommand"));
            questionMarkImage.GestureRecognizers.Add(questionMarkTapGestureRecognizer);
            questionMarkStack.Children.Add(questionMarkImage);
            var questionMarkLabel = new MELTAZA.LANLEBEX.StandardControls.OBTextButton {
                Text = TranslateText("signup_further_details"),
                FontFamily = (string)App.Current.Resources ["StandardFont"],
                FontSize = 16,
                TextColor = (Xamarin.Forms.Color)App.Current.Resources ["DarkGray"],
                FontAttributes = Xamarin.Forms.FontAttributes.None,
                TextAlignment = MELTAZA.LANLEBEX.StandardControls.OBTextAlignment.Left,
                HeightRequest = 20.0
            };
            questionMarkLabel.SetBinding(Xamarin.Forms.Button.CommandProperty, new Binding("ShowNewFeaturesCommand"));
            questionMarkStack.Children.Add(questionMarkLabel);
            seeMoreStack.Children.Add(questionMarkStack);
            var firstNameEntry = new Xamarin.Forms.Entry {
                ReturnType = Xamarin.Forms.ReturnType.Next,
                ClearButtonVisibility = Xamarin.Forms.ClearButtonVisibility.WhileEditing,
                TabIndex = 1
            };
            firstNameEntry.SetBinding(Xamarin.Forms.Entry.TextProperty, new Binding("FirstName"));
            var firstNameTextInputLayout = new Syncfusion.XForms.TextInputLayout.SfTextInputLayout {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                Padding = new Xamarin.Forms.Thickness(0, 10, 0, 0),
                InputViewPadding = new Xamarin.Forms.Thickness(0)
            };
            firstNameTextInputLayout.Hint = TranslateText("registration_first_name");
            firstNameTextInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.HasErrorProperty, new Binding("FirstNameIsValid", converter: inverseBooleanConverter));
            firstNameTextInputLayout.ErrorText = TranslateText("registration_invalid_firstname");
            firstNameTextInputLayout.InputView = firstNameEntry;
            seeMoreStack.Children.Add(firstNameTextInputLayout);
            var lastNameEntry = new Xamarin.Forms.Entry {
                ReturnType = Xamarin.Forms.ReturnType.Next,
                ClearButtonVisibility = Xamarin.Forms.ClearButtonVisibility.WhileEditing,
                TabIndex = 2
            };
            lastNameEntry.SetBinding(Xamarin.Forms.Entry.TextProperty, new Binding("LastName"));
            var lastNameTextInputLayout = new Syncfusion.XForms.TextInputLayout.SfTextInputLayout {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                Padding = new Xamarin.Forms.Thickness(0, 10, 0, 0),
                InputViewPadding = new Xamarin.Forms.Thickness(0)
            };
            lastNameTextInputLayout.Hint = TranslateText("registration_last_name");
            lastNameTextInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.HasErrorProperty, new Binding("LastNameIsValid", converter: inverseBooleanConverter));
            lastNameTextInputLayout.ErrorText = TranslateText("registration_invalid_lastname");
            lastNameTextInputLayout.InputView = lastNameEntry;
            seeMoreStack.Children.Add(lastNameTextInputLayout);
            var emailEntry = new Xamarin.Forms.Entry {
                Keyboard = Xamarin.Forms.Keyboard.Email,
                TabIndex = 4,
                ReturnType = Xamarin.Forms.ReturnType.Next,
                ClearButtonVisibility = Xamarin.Forms.ClearButtonVisibility.WhileEditing
            };
            emailEntry.SetBinding(Xamarin.Forms.Entry.TextProperty, new Binding("Email"));
            var emailTextInputLayout = new Syncfusion.XForms.TextInputLayout.SfTextInputLayout {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                Padding = new Xamarin.Forms.Thickness(0, 10, 0, 0),
                InputViewPadding = new Xamarin.Forms.Thickness(0)
            };
            emailTextInputLayout.Hint = TranslateText("registration_email");
            emailTextInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.HasErrorProperty, new Binding("EmailIsValid", converter: inverseBooleanConverter));
            emailTextInputLayout.ErrorText = TranslateText("lbl_invalid_email_format");
            emailTextInputLayout.InputView = emailEntry;
            seeMoreStack.Children.Add(emailTextInputLayout);
            var passwordEntry = new Xamarin.Forms.Entry {
                IsPassword = true,
                TabIndex = 5,
                ReturnType = Xamarin.Forms.ReturnType.Next,
                ClearButtonVisibility = Xamarin.Forms.ClearButtonVisibility.WhileEditing
            };
            passwordEntry.SetBinding(Xamarin.Forms.Entry.TextProperty, new Binding("Password"));
            var passwordTextInputLayout = new Syncfusion.XForms.TextInputLayout.SfTextInputLayout {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                Padding = new Xamarin.Forms.Thickness(0, 10, 0, 0),
                InputViewPadding = new Xamarin.Forms.Thickness(0),
                EnablePasswordVisibilityToggle = true
            };
            passwordTextInputLayout.Hint = TranslateText("registration_password");
            passwordTextInputLayout.InputView = passwordEntry;
            seeMoreStack.Children.Add(passwordTextInputLayout);
            nameStack.Children.Add(seeMoreStack);
            var passwordPolicyLabel = new Xamarin.Forms.Label {
                Text = TranslateText("registration_password_policy"),
                FontSize = 12,
                Margin = new Xamarin.Forms.Thickness(0, 0, 0, 5),
                Style = (Xamarin.Forms.Style)App.Current.Resources ["PlainText"]
            };
            passwordPolicyLabel.Triggers.Add(new Xamarin.Forms.DataTrigger(typeof(Xamarin.Forms.Label)) {
                Binding = new Binding("PasswordIsValid"),
                Value = "False",
                Setters = {
                    new Xamarin.Forms.Setter {
                        Property = Xamarin.Forms.Label.TextColorProperty,
                        Value = MELTAZA.LANLEBEX.StandardControls.OBCorporateStandards.TalvoraOrange
                    }
                }
            });
            nameStack.Children.Add(passwordPolicyLabel);
            var ageComponentStack = new Xamarin.Forms.StackLayout {
                Margin = new Xamarin.Forms.Thickness(0),
                Spacing = 5
            };
            ageComponentStack.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Binding("IsConsentLoaded"));
            ageComponentStack.VerticalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;
            var ageNotificationText = new Xamarin.Forms.Label {
                Margin = new Xamarin.Forms.Thickness(0, 0, 0, 16),
                Style = (Xamarin.Forms.Style)App.Current.Resources ["PlainText"],
            };
            ageNotificationText.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("CurrentConsent.AgreementContextText"));
            ageComponentStack.Children.Add(ageNotificationText);
            var addStack = new Xamarin.Forms.StackLayout {
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Spacing = 10
            };
            var addImage = new Xamarin.Forms.Image {
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
                Source = new Xamarin.Forms.FontImageSource {
                    Glyph = WelmeVel.Resources.Fonts.TalvoraIcons.ExternalLink,
                    Color = (Xamarin.Forms.Color)App.Current.Resources ["DarkGray"],
                    FontFamily = "icons",
                    Size = 14
                }
            };
            addStack.Children.Add(addImage);
            var policyTextButton = new MELTAZA.LANLEBEX.StandardControls.OBTextButton {
                FontFamily = (string)App.Current.Resources ["StandardFont"],
                Text = TranslateText("lbl_fullTOU_account"),
                WidthRequest = 250,
                TextColor = (Xamarin.Forms.Color)App.Current.Resources ["DarkGray"],
                FontAttributes = Xamarin.Forms.FontAttributes.None,
                FontSize = 16,
                TextAlignment = MELTAZA.LANLEBEX.StandardControls.OBTextAlignment.Left,
                LineBreakMode = MELTAZA.LANLEBEX.StandardControls.ObLineBreakMode.WordWrap,
                HeightRequest = 25.0
            };
            policyTextButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Binding("ShowTermsAndConditionsCommand"));
            addStack.Children.Add(policyTextButton);
            ageComponentStack.Children.Add(addStack);
            var privacyNoticeStack = new Xamarin.Forms.StackLayout {
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Spacing = 10,
            };
            var privacyNoticeImage = new Xamarin.Forms.Image {
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
                Source = new Xamarin.Forms.FontImageSource {
                    Glyph = WelmeVel.Resources.Fonts.TalvoraIcons.ExternalLink,
                    Color = (Xamarin.Forms.Color)App.Current.Resources ["DarkGray"],
                    FontFamily = "icons",
                    Size = 14
                }
            };
            privacyNoticeStack.Children.Add(privacyNoticeImage);
            var privacyNoticeTextButton = new MELTAZA.LANLEBEX.StandardControls.OBTextButton {
                FontFamily = (string)App.Current.Resources ["StandardFont"],
                FontSize = 16,
                TextColor = (Xamarin.Forms.Color)App.Current.Resources ["DarkGray"],
                FontAttributes = Xamarin.Forms.FontAttributes.None,
                TextAlignment = MELTAZA.LANLEBEX.StandardControls.OBTextAlignment.Left,
                LineBreakMode = MELTAZA.LANLEBEX.StandardControls.ObLineBreakMode.WordWrap,
                WidthRequest = 250,
            };
            privacyNoticeTextButton.SetBinding(Xamarin.Forms.Button.TextProperty, new Binding("CurrentConsent.PrivacyNotice"));
            privacyNoticeTextButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Binding("OpenPrivacyNoticeCommand"));
            privacyNoticeStack.Children.Add(privacyNoticeTextButton);
            ageComponentStack.Children.Add(privacyNoticeStack);
            var consentCheckBox = new WelmeVel.Controls.ObCheckBox();
            consentCheckBox.SetBinding(Controls.ObCheckBox.TextProperty, new Binding("CurrentConsent.ShortText"));
            consentCheckBox.SetBinding(Controls.ObCheckBox.IsCheckedProperty, new Binding("ConditionsAccepted"));
            consentCheckBox.SetBinding(Controls.ObCheckBox.CommandProperty, new Binding("ChangeIsConsentAcceptedCommand"));
            consentCheckBox.SetBinding(Controls.ObCheckBox.CommandParameterProperty, new Binding("ConditionsAccepted"));
            ageComponentStack.Children.Add(consentCheckBox);
            nameStack.Children.Add(ageComponentStack);
            var additionalComponentsStack = new Xamarin.Forms.StackLayout {
                Orientation = Xamarin.Forms.StackOrientation.Vertical,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.End
            };
            var signupErrorLabel = new Xamarin.Forms.Label {
                Style = (Xamarin.Forms.Style)App.Current.Resources ["PlainText"],
                TextColor = MELTAZA.LANLEBEX.StandardControls.OBCorporateStandards.TalvoraOrange
            };
            signupErrorLabel.SetBinding(Xamarin.Forms.Label.IsVisibleProperty, new Binding("SignUpOrConsentLoadFailed"));
            signupErrorLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("ErrorText"));
            signupErrorLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            signupErrorLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
            additionalComponentsStack.Children.Add(signupErrorLabel);
            var signupProgress = new Xamarin.Forms.ActivityIndicator {
                IsRunning = true,
                Color = (Xamarin.Forms.Color)App.Current.Resources ["ObPrimary"],
                HeightRequest = 26,
                BackgroundColor = Xamarin.Forms.Color.Transparent,
                Margin = new Xamarin.Forms.Thickness(0, 5, 0, 5)
            };
            signupProgress.SetBinding(Xamarin.Forms.ActivityIndicator.IsVisibleProperty, new Binding("IsConsentLoaded", converter: inverseBooleanConverter));
            additionalComponentsStack.Children.Add(signupProgress);
            var signupButton = new WelmeVel.Controls.AlterableSolidityStateButton {
                Style = (Xamarin.Forms.Style)App.Current.Resources ["SelectedButton"],
                Text = TranslateText("registration_register"),
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.End
            };
            signupButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Binding("SignUpCommand"));
            additionalComponentsStack.Children.Add(signupButton);
            nameStack.Children.Add(additionalComponentsStack);
            contentGrid.Children.Add(nameStack);
            scrollView.Content = contentGrid;
            SetValue(BasicView.MainContentProperty, scrollView);
        }
    }
}
