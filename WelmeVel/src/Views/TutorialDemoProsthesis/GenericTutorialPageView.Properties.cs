/*
 * Exposes eight bindable properties on the tutorial page view and forwards every change straight
 * into its binding context. Each property pairs a static BindableProperty field, a wrapper
 * property that reads and writes through GetValue and SetValue, and a static propertyChanged
 * callback. Xamarin.Forms calls that callback with the view instance. The callback casts that
 * instance to reach its BindingContext, casts the context to TutorialItemModelWithLink and copies
 * the new value onto the matching model member. A BindingContext of that model type therefore has
 * to be set before any of these properties changes, or the casts fail.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using WelmeVel.Core.Models;

namespace WelmeVel.Views.TutorialDemoProsthesis
{
	public partial class GenericTutorialPageView : BasicView
	{
		#region Binded Properties

		/// <summary>
		/// Xamarin.Forms runs the callback only when the set value differs from the current one, so
		/// assigning the same image path twice writes to the model once.
		/// </summary>
		public static readonly BindableProperty TitleImagePathProperty = BindableProperty.Create(
			nameof(TitleImagePath), typeof(string), typeof(GenericTutorialPageView), null, BindingMode.OneWay, propertyChanged: TitleImagePathChanged);

		public string TitleImagePath
		{
			get => (string)GetValue(TitleImagePathProperty);
			set => SetValue(TitleImagePathProperty, value);
		}

		/// <summary>
		/// The value lands on the model's TitleImage member, whose name differs from this
		/// property's. A null BindingContext throws NullReferenceException here, and a context of
		/// another type throws InvalidCastException.
		/// </summary>
		private static void TitleImagePathChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((TutorialItemModelWithLink)((GenericTutorialPageView)bindable).BindingContext).TitleImage= (string)newValue;
		}


		public static readonly BindableProperty TitleLabelTextProperty = BindableProperty.Create(
			nameof(TitleLabelText), typeof(string), typeof(GenericTutorialPageView), null, BindingMode.OneWay, propertyChanged: TitleLabelTextChanged);

		public string TitleLabelText
		{
			get => (string)GetValue(TitleLabelTextProperty);
			set => SetValue(TitleLabelTextProperty, value);
		}

		private static void TitleLabelTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((TutorialItemModelWithLink)((GenericTutorialPageView)bindable).BindingContext).Title = (string)newValue;
		}

		/// <summary>
		/// Only assigning a different list instance raises ContentTextsChanged. Adding or removing
		/// items in the current list never reaches this callback, so the model is not updated by
		/// that path.
		/// </summary>
		public static readonly BindableProperty ContentTextsProperty = BindableProperty.Create(
			nameof(ContentTexts), typeof(List<string>), typeof(GenericTutorialPageView), null, BindingMode.OneWay, propertyChanged: ContentTextsChanged);

		public List<string> ContentTexts
		{
			get => (List<string>)GetValue(ContentTextsProperty);
			set => SetValue(ContentTextsProperty, value);
		}

		private static void ContentTextsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// Casting null to List<string> yields null, so clearing ContentTexts passes null on to
			// the model's ContentText.
			var lista = (List<string>)newValue;
			((TutorialItemModelWithLink)((GenericTutorialPageView)bindable).BindingContext).ContentText = lista;
		}

		public static readonly BindableProperty InfoIconExistsProperty = BindableProperty.Create(
			nameof(InfoIconExists), typeof(bool), typeof(GenericTutorialPageView), null, BindingMode.OneWay, propertyChanged: InfoIconExistsChanged);

		public bool InfoIconExists
		{
			get => (bool)GetValue(InfoIconExistsProperty);
			set => SetValue(InfoIconExistsProperty, value);
		}

		/// <summary>
		/// The flag maps to the model's InfoIconTextExist member, not a member named after this
		/// property.
		/// </summary>
		private static void InfoIconExistsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((TutorialItemModelWithLink)((GenericTutorialPageView)bindable).BindingContext).InfoIconTextExist = (bool)newValue;
		}

		public static readonly BindableProperty InfoIconTextProperty = BindableProperty.Create(
			nameof(InfoIconText), typeof(string), typeof(GenericTutorialPageView), null, BindingMode.OneWay, propertyChanged: InfoIconTextChanged);

		public string InfoIconText
		{
			get => ((string)GetValue(InfoIconTextProperty));
			set => SetValue(InfoIconTextProperty, value);
		}

		private static void InfoIconTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((TutorialItemModelWithLink)((GenericTutorialPageView)bindable).BindingContext).InfoIconText= (string)newValue;
		}

		public static readonly BindableProperty LinkButtonExistsProperty = BindableProperty.Create(
			nameof(LinkButtonExists), typeof(bool), typeof(GenericTutorialPageView), null, BindingMode.OneWay, propertyChanged: LinkButtonExistsChanged);

		public bool LinkButtonExists
		{
			get => (bool)GetValue(LinkButtonExistsProperty);
			set => SetValue(LinkButtonExistsProperty, value);
		}

		/// <summary>
		/// The flag maps to the model's LinkButtonExist member, whose name drops the trailing s.
		/// </summary>
		private static void LinkButtonExistsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((TutorialItemModelWithLink)((GenericTutorialPageView)bindable).BindingContext).LinkButtonExist = (bool)newValue;
		}

		/// <summary>
		/// The extra positional null fills the validateValue parameter, so, as with the other
		/// properties, any string is accepted without a validation check.
		/// </summary>
		public static readonly BindableProperty LinkButtonTextProperty = BindableProperty.Create(
			nameof(LinkButtonText), typeof(string), typeof(GenericTutorialPageView), null, BindingMode.OneWay, null, propertyChanged: LinkButtonTextChanged);

		public string LinkButtonText
		{
			get => (string)GetValue(LinkButtonTextProperty);
			set => SetValue(LinkButtonTextProperty, value);
		}

		private static void LinkButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((TutorialItemModelWithLink)((GenericTutorialPageView)bindable).BindingContext).LinkButtonText = (string)newValue;
		}

		/// <summary>
		/// The property is typed as Command rather than ICommand, so both the getter and the
		/// callback cast to the Xamarin.Forms Command class.
		/// </summary>
		public static readonly BindableProperty LinkButtonCommandProperty = BindableProperty.Create(
			nameof(LinkButtonCommand), typeof(Command), typeof(GenericTutorialPageView), null, BindingMode.OneWay, propertyChanged: LinkButtonCommandChanged);

		public Command LinkButtonCommand
		{
			get => (Command)GetValue(LinkButtonCommandProperty);
			set => SetValue(LinkButtonCommandProperty, value);
		}

		private static void LinkButtonCommandChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((TutorialItemModelWithLink)((GenericTutorialPageView)bindable).BindingContext).LinkButtonCommand = (Command)newValue;
		}
		#endregion
	}
}
