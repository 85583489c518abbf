/*
 * Builds the tutorial page in code: a non-swipeable rotator bound to the view model's items and
 * selected index, a skip button, and back/next buttons that appear when CanNavigate is true,
 * otherwise a continue button.
 */
using System.Collections.Generic;
using WelmeVel.Common;
using Syncfusion.SfRotator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelmeVel.Views.TutorialDemoProsthesis
{
	public partial class GenericTutorialPageView : BasicView
	{
		private SfRotator controlRotator;

		private void InitializeComponent()
		{
			var rotator = new SfRotator();

			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("controlRotator", rotator);
			if (rotator.StyleId == null)
				rotator.StyleId = "controlRotator";
			controlRotator = rotator;

			var templates = new ResourceDictionary();

			var defaultTemplate = new DataTemplate();
			var defaultTemplateLoader = new DefaultTemplateLoader
			{
				parentValues = new object[] { defaultTemplate, templates, this },
				root = this,
			};
			((IDataTemplate)defaultTemplate).LoadTemplate = defaultTemplateLoader.LoadDataTemplate;
			templates.Add("DefaultTemplate", defaultTemplate);

			var linkButtonTemplate = new DataTemplate();
			var linkButtonTemplateLoader = new LinkButtonTemplateLoader
			{
				parentValues = new object[] { linkButtonTemplate, templates, this },
				root = this,
			};
			((IDataTemplate)linkButtonTemplate).LoadTemplate = linkButtonTemplateLoader.LoadDataTemplate;
			templates.Add("LinkButtonTemplate", linkButtonTemplate);

			this.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0, 0, 0, 0));
			this.SetValue(VisualElement.BackgroundColorProperty, Color.White);
			this.SetValue(BasicView.MainContentColumnSpanProperty, 5);
			this.SetValue(BasicView.MainContentColumnProperty, 0);

			this.SetBinding(BindingContextProperty, new Binding("GenericTutorialViewModel", source: App.ViewModelLocator));

			var inverseBoolConverter = new WelmeVel.Converter.InverseBoolConverter();
			this.Resources.Add("InverseBoolConverter", inverseBoolConverter);
			this.Resources.Add("FormattedBoldTextTemplateSelector", new FormattedBoldTextTemplateSelector());
			this.Resources.Add(templates);

			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = GridLength.Auto },
				},
			};

			var rotatorLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			Grid.SetRow(rotatorLayout, 0);

			rotator.VerticalOptions = LayoutOptions.FillAndExpand;
			rotator.EnableLooping = false;
			rotator.DotPlacement = DotPlacement.OutSide;
			rotator.DotsBorderColor = Color.Transparent;
			rotator.SelectedDotColor = (Color)GetStaticResource("PluseBlueColor");
			rotator.UnselectedDotColor = (Color)GetStaticResource("DisablePluseBlueColor");
			rotator.EnableSwiping = false;
			rotator.SetBinding(SfRotator.SelectedIndexProperty, new Binding("SelectedIndex", BindingMode.TwoWay));
			rotator.SetBinding(SfRotator.ItemsSourceProperty, new Binding("GenericTutorialItemViewModels"));
			rotator.ItemTemplate = new TutorialItemTemplateSelector
			{
				DefaultTemplate = defaultTemplate,
				LinkButtonTemplate = linkButtonTemplate,
			};
			rotatorLayout.Children.Add(rotator);
			grid.Children.Add(rotatorLayout);

			var buttonsLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
			};
			Grid.SetRow(buttonsLayout, 1);

			var skipButton = new MELTAZA.LANLEBEX.StandardControls.OBTextButton
			{
				Text = (string)new WelmeVel.Extensions.AppTranslate { Text = "tutorial_skip_tutorial" }.ProvideValue(null),
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontFamily = (string)GetStaticResource("StandardFont"),
				FontSize = 16,
			};
			skipButton.SetBinding(Button.CommandProperty, new Binding("SkipCommand"));
			buttonsLayout.Children.Add(skipButton);

			var navigationLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			navigationLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanNavigate"));

			var backButton = new WelmeVel.Controls.AlterableSolidityStateButton
			{
				Style = (Style)GetStaticResource("AlternateOptionButton"),
				Text = (string)new WelmeVel.Extensions.AppTranslate { Text = "bt_back" }.ProvideValue(null),
			};
			backButton.SetBinding(Button.CommandProperty, new Binding("BackCommand"));
			backButton.CommandParameter = rotator;
			backButton.VerticalOptions = LayoutOptions.End;
			backButton.HorizontalOptions = LayoutOptions.FillAndExpand;
			backButton.Margin = new Thickness(20, 5, 10, 20);
			navigationLayout.Children.Add(backButton);

			var nextButton = new WelmeVel.Controls.AlterableSolidityStateButton
			{
				Style = (Style)GetStaticResource("SecondaryOptionButton"),
				Text = (string)new WelmeVel.Extensions.AppTranslate { Text = "bu_next" }.ProvideValue(null),
			};
			nextButton.SetBinding(Button.CommandProperty, new Binding("NextCommand"));
			nextButton.CommandParameter = rotator;
			nextButton.VerticalOptions = LayoutOptions.End;
			nextButton.HorizontalOptions = LayoutOptions.FillAndExpand;
			nextButton.Margin = new Thickness(20, 5, 10, 20);
			navigationLayout.Children.Add(nextButton);
			buttonsLayout.Children.Add(navigationLayout);

			var continueLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			continueLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanNavigate", converter: inverseBoolConverter));

			var continueButton = new WelmeVel.Controls.AlterableSolidityStateButton
			{
				Style = (Style)GetStaticResource("SelectedButton"),
				Text = (string)new WelmeVel.Extensions.AppTranslate { Text = "bu_continue" }.ProvideValue(null),
			};
			continueButton.SetBinding(Button.CommandProperty, new Binding("NextCommand"));
			continueButton.CommandParameter = rotator;
			continueButton.VerticalOptions = LayoutOptions.End;
			continueButton.HorizontalOptions = LayoutOptions.FillAndExpand;
			continueButton.Margin = new Thickness(20, 5, 10, 20);
			continueLayout.Children.Add(continueButton);
			buttonsLayout.Children.Add(continueLayout);

			grid.Children.Add(buttonsLayout);

			this.SetValue(BasicView.MainContentProperty, grid);
		}

		/// <summary>
		/// Page resources win over application resources for the same key, and a key found in
		/// neither throws rather than returning null.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (this.Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
