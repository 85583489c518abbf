/*
 * Serves as an abstract base view that hosts a swappable main content and forwards lifecycle and
 * back-button events to its view model. A full-width flag sets the column and span values the
 * content uses. The content's binding context is kept equal to this view's, whichever of the two
 * changes first. Resume, suspend, back and cleanup calls reach the binding context only when it is
 * a BaseViewModel.
 */
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public abstract partial class BasicView : ContentView
    {
	    public static readonly BindableProperty MainContentNeedsFullWidthProperty = BindableProperty.Create(
		    nameof(MainContentNeedsFullWidth),
		    typeof(bool), typeof(BasicView), false, BindingMode.TwoWay, null, MainContentNeedsFullWidthChanged);

	    private static void MainContentNeedsFullWidthChanged(BindableObject bindable, object oldvalue, object newvalue)
	    {
		    var view = (BasicView) bindable;
		    // Full width gives column 1 with span 3, covering columns 1 to 3; otherwise the
		    // content sits alone in column 2.
		    if (view.MainContentNeedsFullWidth)
		    {
			    view.MainContentColumn = 1;
			    view.MainContentColumnSpan = 3;
		    }
		    else
		    {
			    view.MainContentColumn = 2;
			    view.MainContentColumnSpan = 1;
		    }
	    }

	    public bool MainContentNeedsFullWidth
	    {
		    get => (bool) GetValue(MainContentNeedsFullWidthProperty);
		    set => SetValue(MainContentNeedsFullWidthProperty, value);
	    }

		 public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent),
		  typeof(View), typeof(BasicView), null, BindingMode.TwoWay, null, MainContentChanged);

	    private static void MainContentChanged(BindableObject bindable, object oldvalue, object newvalue)
	    {
		    var view = (BasicView) bindable;
		    // Handles content assigned after the binding context is already set, so the new
		    // content still gets the view model.
		    if (view.MainContent != null) view.MainContent.BindingContext = view.BindingContext;
	    }

	    public View MainContent
	    {
		    get => (View) GetValue(MainContentProperty);
		    set => SetValue(MainContentProperty, value);
	    }

	    /// <summary>
	    /// The defaults, span 1 and column 2, match the non-full-width case, so layout agrees with
	    /// the flag's false default even though the change callback never runs for it.
	    /// </summary>
	    public static readonly BindableProperty MainContentColumnSpanProperty = BindableProperty.Create(
		    nameof(MainContentColumnSpan),
		    typeof(int), typeof(BasicView), 1, BindingMode.TwoWay);

	    public int MainContentColumnSpan
	    {
		    get => (int) GetValue(MainContentColumnSpanProperty);
		    set => SetValue(MainContentColumnSpanProperty, value);
	    }

	    public static readonly BindableProperty MainContentColumnProperty =
		    BindableProperty.Create(nameof(MainContentColumn), typeof(int), typeof(BasicView), 2, BindingMode.TwoWay);

	    public int MainContentColumn
	    {
		    get => (int) GetValue(MainContentColumnProperty);
		    set => SetValue(MainContentColumnProperty, value);
	    }

	    protected override void OnBindingContextChanged()
	    {
		    base.OnBindingContextChanged();
		    // Covers the reverse order, where the binding context changes after content is set.
		    if (MainContent != null) MainContent.BindingContext = BindingContext;
	    }

	    public BasicView()
        {
            InitializeComponent();
        }

        public virtual void OnResume()
        {
	        (BindingContext as BaseViewModel)?.OnResume();
        }

        public virtual void OnSuspend()
        {
	        (BindingContext as BaseViewModel)?.OnSuspend();
        }

        public virtual bool OnBackButtonPressed()
        {
	        var onBackPressed = (BindingContext as BaseViewModel)?.OnBackButtonPressed();
	        // A null result, meaning no BaseViewModel, counts as true; only an explicit false from
	        // the view model returns false.
	        if (onBackPressed != null && !onBackPressed.Value)
	        {
		        return false;
	        }
	        return true;
        }

		public void CleanUp()
		{
			(BindingContext as BaseViewModel)?.CleanUpCommands();
		}
    }
}
