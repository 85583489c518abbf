/*
 * Renders the bound list of motion class indices as square bordered tiles inside the
 * AbsoluteLayout named controlEqualDistanceLayout. Changing any of the three bindable properties
 * triggers the same rebuild. The rebuild clears the layout and recreates every tile from the
 * current values of all three properties, so the order in which bindings arrive doesn't matter
 * once the list is non-null. Tiles use proportional positions, with up to four per row.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Border;
using WelmeVel.Core.Extensions;

namespace WelmeVel.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecordingView : ContentView
	{
		/// <summary>
		/// Editing the list in place never calls SetValue, so it doesn't rebuild the tiles. Only
		/// assigning a list does.
		/// </summary>
		public static readonly BindableProperty MotionClassesProperty = BindableProperty.Create(nameof(MotionClasses), typeof(List<int>), typeof(RecordingView), null, BindingMode.TwoWay, propertyChanged: MotionClassesPropertyChanged);
		public static readonly BindableProperty IsBeBionicProperty = BindableProperty.Create(nameof(IsBeBionic), typeof(bool), typeof(RecordingView), false, BindingMode.TwoWay, propertyChanged: IsBeBionicPropertyChanged);
		public static readonly BindableProperty IsRightHandProperty = BindableProperty.Create(nameof(IsRightHand), typeof(bool), typeof(RecordingView), false, BindingMode.TwoWay, propertyChanged: IsRightHandPropertyChanged);

		private const int MAX_ITMES_PER_ROW = 4;
		private const int ITEM_HEIGHT = 60;
		private const int ROW_DISTANCE = 20;

		public RecordingView()
		{
			InitializeComponent();
		}

		public bool IsBeBionic
		{
			set => SetValue(IsBeBionicProperty, value);
			get => (bool)GetValue(IsBeBionicProperty);
		}

		public bool IsRightHand
		{
			set => SetValue(IsRightHandProperty, value);
			get => (bool)GetValue(IsRightHandProperty);
		}

		public List<int> MotionClasses
		{
			set => SetValue(MotionClassesProperty, value);
			get => (List<int>)GetValue(MotionClassesProperty);
		}

		/// <summary>
		/// The flags are copied into each MotionClassView when the tiles are built, so a flag
		/// change must trigger a full rebuild.
		/// </summary>
		private static void IsBeBionicPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			UpdateMotionClasses((RecordingView)bindable);
		}

		private static void IsRightHandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			UpdateMotionClasses((RecordingView)bindable);
		}

		private static void MotionClassesPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			UpdateMotionClasses((RecordingView)bindable);
		}

		private static void UpdateMotionClasses(RecordingView view)
		{
			// Until a list is bound, flag changes do nothing. The tiles appear once the list
			// arrives.
			if (view.MotionClasses == null)
				return;

			view.controlEqualDistanceLayout.Children.Clear();

			// With four tiles per row the step is 1/3, so the columns sit at proportional X
			// positions 0, 0.333, 0.667 and 1 across the free width.
			double horizontelSpace = 1 / (double)(MAX_ITMES_PER_ROW - 1);
			// For example, five items give two rows, so the height is 2*60+20 = 140. Four or fewer
			// items give a height of 60.
			var rows = view.MotionClasses.Count > MAX_ITMES_PER_ROW ? 2 : 1;
			view.controlEqualDistanceLayout.HeightRequest = rows * ITEM_HEIGHT;
			if (rows > 1)
				view.controlEqualDistanceLayout.HeightRequest += ROW_DISTANCE;
			for (var i = 0; i < view.MotionClasses.Count; i++)
			{
				var motionClassIndex = view.MotionClasses[i];
				var border = new SfBorder()
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					BackgroundColor = Color.White,
					BorderColor = motionClassIndex.ToMotionClassColor(),
					CornerRadius = new Thickness(10),
					HasShadow = false,
					BorderThickness = 2,
					Padding = new Thickness(0),
					Margin = new Thickness(0),
					HeightRequest = ITEM_HEIGHT,
					WidthRequest = ITEM_HEIGHT,
					Content = new MotionClassView
					{
						Padding = new Thickness(2),
						MotionClassIndex = motionClassIndex,
						IsRightHand = view.IsRightHand,
						IsBeBionic = view.IsBeBionic,
						VerticalOptions = LayoutOptions.Center
					}
				};

				AbsoluteLayout.SetLayoutFlags(border, AbsoluteLayoutFlags.PositionProportional);
				// For example, i = 5 gives x = 1/3 and y = 1, which is the second column of the
				// bottom row. A proportional y of 1 aligns the tile to the layout's bottom edge.
				var x = (i % MAX_ITMES_PER_ROW) * horizontelSpace;
				var y = i >= MAX_ITMES_PER_ROW ? 1 : 0;
				view.controlEqualDistanceLayout.Children.Add(border, new Point(x, y));
			}
		}
	}
}
