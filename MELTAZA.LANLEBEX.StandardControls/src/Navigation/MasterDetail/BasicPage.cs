using MELTAZA.LANLEBEX.Core.Services;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    /// <summary>
    /// The base of every page: an info bar above the main content view. Direct content in XAML
    /// becomes the main content view.
    /// </summary>
    [ContentProperty(nameof(MainContentView))]
    public class BasicPage : ContentPage
    {
        private readonly ContentView mainContentHost = new ContentView();
        private readonly StackLayout infoBar;
        private readonly Image infoBarImage = new Image { HeightRequest = 24, WidthRequest = 24 };
        private readonly Image infoBarNavigationImage = new Image { HeightRequest = 24, WidthRequest = 24 };
        private readonly Label infoBarMessageLabel = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
        private readonly Label infoBarDetailLabel = new Label { IsVisible = false };

        private bool disableMenuSliding;
        private bool hideNavigationBar;
        private bool isAppeared;
        private bool infoBarDetailIsAllowed;
        private bool infoBarDetailShow;
        private ImageSource infoBarNavigationImageExpand;
        private ImageSource infoBarNavigationImageCollapse;

        public BasicPage()
        {
            NavigationBar = new BasicPageNavigationBar(this);

            var infoBarHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { infoBarImage, infoBarMessageLabel, infoBarNavigationImage }
            };
            var infoBarTap = new TapGestureRecognizer();
            infoBarTap.Tapped += (sender, e) =>
            {
                if (InfoBarDetailIsAllowed)
                {
                    InfoBarDetailTappedByUser(!InfoBarDetailShow);
                }
            };
            infoBarHeader.GestureRecognizers.Add(infoBarTap);
            infoBar = new StackLayout { IsVisible = false, Padding = new Thickness(10, 5), Children = { infoBarHeader, infoBarDetailLabel } };

            var grid = new Grid { RowSpacing = 0, RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star } } };
            grid.Children.Add(infoBar, 0, 0);
            grid.Children.Add(mainContentHost, 0, 1);
            Content = grid;
        }

        public View MainContentView
        {
            get => mainContentHost.Content;
            set => mainContentHost.Content = value;
        }

        /// <summary>
        /// A root page replaces the page stack of the detail when it is navigated to.
        /// </summary>
        public bool IsRoot { get; set; }

        public TransitionType TransitionType { get; set; }

        public BasicPageNavigationBar NavigationBar { get; }

        public bool HideNavigationBar
        {
            get => hideNavigationBar;
            set
            {
                hideNavigationBar = value;
                NavigationPage.SetHasNavigationBar(this, !value);
            }
        }

        /// <summary>
        /// While this page is shown the menu cannot be swiped open.
        /// </summary>
        public bool DisableMenuSliding
        {
            get => disableMenuSliding;
            set
            {
                disableMenuSliding = value;
                if (isAppeared)
                {
                    ApplyMenuSliding();
                }
            }
        }

        public bool InfoBarShow
        {
            get => infoBar.IsVisible;
            set => infoBar.IsVisible = value;
        }

        public bool InfoBarDetailIsAllowed
        {
            get => infoBarDetailIsAllowed;
            set
            {
                infoBarDetailIsAllowed = value;
                UpdateInfoBarDetail();
            }
        }

        public bool InfoBarDetailShow
        {
            get => infoBarDetailShow;
            set
            {
                infoBarDetailShow = value;
                UpdateInfoBarDetail();
            }
        }

        public ImageSource InfoBarImage
        {
            get => infoBarImage.Source;
            set => infoBarImage.Source = value;
        }

        public ImageSource InfoBarNavigationImageExpand
        {
            get => infoBarNavigationImageExpand;
            set
            {
                infoBarNavigationImageExpand = value;
                UpdateInfoBarDetail();
            }
        }

        public ImageSource InfoBarNavigationImageCollapse
        {
            get => infoBarNavigationImageCollapse;
            set
            {
                infoBarNavigationImageCollapse = value;
                UpdateInfoBarDetail();
            }
        }

        public string InfoBarMessage
        {
            get => infoBarMessageLabel.Text;
            set => infoBarMessageLabel.Text = value;
        }

        public string InfoBarDetailMessage
        {
            get => infoBarDetailLabel.Text;
            set => infoBarDetailLabel.Text = value;
        }

        public string InfoBarFontFamily
        {
            get => infoBarMessageLabel.FontFamily;
            set
            {
                infoBarMessageLabel.FontFamily = value;
                infoBarDetailLabel.FontFamily = value;
            }
        }

        public Color InfoBarTextColor
        {
            get => infoBarMessageLabel.TextColor;
            set => infoBarMessageLabel.TextColor = value;
        }

        public Color InfoBarDetailTextColor
        {
            get => infoBarDetailLabel.TextColor;
            set => infoBarDetailLabel.TextColor = value;
        }

        /// <summary>
        /// The user tapped the info bar to show (true) or hide (false) its detail.
        /// </summary>
        public virtual void InfoBarDetailTappedByUser(bool isShown)
        {
            InfoBarDetailShow = isShown;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppeared = true;
            ApplyMenuSliding();
            (MainContentView?.BindingContext as IPageLifeCycleListener)?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppeared = false;
            (MainContentView?.BindingContext as IPageLifeCycleListener)?.OnDisappearing();
        }

        private void ApplyMenuSliding()
        {
            if (Application.Current?.MainPage is FlyoutPage flyoutPage)
            {
                flyoutPage.IsGestureEnabled = !disableMenuSliding;
            }
        }

        private void UpdateInfoBarDetail()
        {
            infoBarDetailLabel.IsVisible = infoBarDetailIsAllowed && infoBarDetailShow;
            infoBarNavigationImage.IsVisible = infoBarDetailIsAllowed;
            infoBarNavigationImage.Source = infoBarDetailShow ? infoBarNavigationImageCollapse : infoBarNavigationImageExpand;
        }
    }

    /// <summary>
    /// The navigation bar settings of a BasicPage.
    /// </summary>
    public class BasicPageNavigationBar
    {
        private readonly Page page;
        private bool hideBackButton;

        public BasicPageNavigationBar(Page page)
        {
            this.page = page;
        }

        public bool HideBackButton
        {
            get => hideBackButton;
            set
            {
                hideBackButton = value;
                NavigationPage.SetHasBackButton(page, !value);
            }
        }

        /// <summary>
        /// When true, the brand icon in the bar does not react to taps.
        /// </summary>
        public bool DeactivateEvvodorIconFunction { get; set; }
    }
}
