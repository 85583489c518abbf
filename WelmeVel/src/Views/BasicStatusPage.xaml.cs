/*
 * Base page that binds to the shared InfoBarViewModel and mirrors its error or warning state into
 * the page's info bar. It also forwards lifecycle events to both the view model and
 * MainContentView, which must be a BasicView. OnAppearing subscribes to the view model's
 * PropertyChanged and OnDisappearing unsubscribes, so updates reach only a visible page. On a root
 * page, a back press goes first to the content view, then to the base page. If neither handles it,
 * a second press within 3.5 seconds is needed before the press is let through.
 */
using System;
using System.ComponentModel;

using GalaSoft.MvvmLight.Ioc;

using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;

using WelmeVel.Core.ViewModels;

using Vienna.Core.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class BasicStatusPage : BasicPage
    {
        /// <summary>
        /// Static, so the expanded or collapsed choice is shared by every BasicStatusPage and
        /// restored in each new page's constructor.
        /// </summary>
        private static bool infoBarDetailSectionIsExpanded = false;

        /// <summary>
        /// False until the first Renderer change has been seen; it then alternates with each
        /// cleanup.
        /// </summary>
        private bool isAlive;

        /// <summary>
        /// Milliseconds of the last toast-showing press; 0 makes the difference huge, so the first
        /// press always shows the toast.
        /// </summary>
        private long lastPress = 0;

        public BasicStatusPage()
        {
            this.PropertyChanged += BasicStatusPage_PropertyChanged;
            
            // OnAppearing and OnDisappearing cast this object to both InfoBarViewModel and
            // BaseViewModel, so it must be both.
            this.BindingContext = App.ViewModelLocator.InfoBarViewModel;

            this.NavigationBar.DeactivateEvvodorIconFunction = true;
            this.InfoBarDetailIsAllowed = true;

            // Stays hidden until the view model raises DisplayInfoBar.
            this.InfoBarShow = false;

            this.InfoBarDetailShow = infoBarDetailSectionIsExpanded;
        }

        void InfoBarViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = (InfoBarViewModel)sender;

            // Only this property triggers a refresh, so header or text changes alone show up only
            // when DisplayInfoBar is raised again.
            if (e.PropertyName == "DisplayInfoBar")
            {
                // Sets the info bar properties on the UI thread, whichever thread raised the
                // event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.InfoBarShow = vm.DisplayInfoBar;

                    // Errors win over warnings when both are present.
                    if (vm.HasErrors)
                    {
                        this.InfoBarImage               = ImageSource.FromFile("Error");
                        this.InfoBarMessage             = vm.ErrorsHeader;
                        this.InfoBarNavigationImageExpand = ImageSource.FromFile("Error_Expand");
                        this.InfoBarNavigationImageCollapse = ImageSource.FromFile("Error_Collapse");
                        this.InfoBarDetailMessage       = vm.ErrorsText;
                        this.InfoBarFontFamily = "WorkSans";
                        

                        // Colours change only if the app defines the resource; otherwise the
                        // previous colours remain.
                        if (Xamarin.Forms.Application.Current.Resources.ContainsKey("ErrorColor"))
                        {
                            this.InfoBarTextColor = (Color)Xamarin.Forms.Application.Current.Resources["ErrorColor"];
                            this.InfoBarDetailTextColor = (Color)Xamarin.Forms.Application.Current.Resources["ErrorColor"];
                        }
                    }
                    else if (vm.HasWarnings)
                    {
                        this.InfoBarImage = ImageSource.FromFile("Warning.png");
                        this.InfoBarMessage = vm.WarningsHeader;
                        this.InfoBarNavigationImageExpand = ImageSource.FromFile("Warning_Expand");
                        this.InfoBarNavigationImageCollapse = ImageSource.FromFile("Warning_Collapse");
                        this.InfoBarFontFamily = "WorkSans";
                        this.InfoBarDetailMessage = vm.WarningsText;

                        if (Xamarin.Forms.Application.Current.Resources.ContainsKey("WarningColor"))
                        {
                            this.InfoBarTextColor = (Color)Xamarin.Forms.Application.Current.Resources["WarningColor"];
                            this.InfoBarDetailTextColor = (Color)Xamarin.Forms.Application.Current.Resources["WarningColor"];
                        }
                    }
                    else
                    {
                        // Neither errors nor warnings: this clears the bar, but the detail
                        // message, detail colour and font family keep their last values.
                        this.InfoBarImage = null;
                        this.InfoBarMessage = string.Empty;
                        this.InfoBarNavigationImageExpand = null;
                        this.InfoBarNavigationImageCollapse = null;
                        this.InfoBarTextColor = Color.Default;
                    }
                });
            }
        }
        
        public override void InfoBarDetailTappedByUser(bool isShown)
        {
            base.InfoBarDetailTappedByUser(isShown);
            // Stored statically so the next BasicStatusPage opens with the same detail state.
            infoBarDetailSectionIsExpanded = isShown;
            this.InfoBarDetailShow = infoBarDetailSectionIsExpanded;
        }

        private void BasicStatusPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Renderer")
            {
                // Workaround for Xamarin Forms Bug https://github.com/xamarin/Xamarin.Forms/issues/9239
                // As we are not able to use the "ParentSet" Callback. We are using the "Rendering" Callback here.
                // So the Cleanup Callback is being called after the repaging was completed.
                if (!isAlive)
                {
                    // skip initial repaging
                    isAlive = true;
                    return;
                }

                ((BasicView)MainContentView).CleanUp();
                // The next Renderer change is skipped again, so cleanup runs on every second
                // change.
                isAlive = false;
            }
        }

        protected override void OnAppearing()
        {
            // Subscribes before OnResume, so a DisplayInfoBar raised while resuming still updates
            // this page.
            base.OnAppearing();
            ((InfoBarViewModel)BindingContext).PropertyChanged += InfoBarViewModel_PropertyChanged;
            ((BaseViewModel)BindingContext).OnResume();
            ((BasicView)MainContentView).OnResume();
        }

        protected override void OnDisappearing()
        {
            // The handler is removed last, so notifications raised during suspend are still
            // handled.
            base.OnDisappearing();

            ((BaseViewModel)BindingContext).OnSuspend();
            ((BasicView)MainContentView).OnSuspend();

            ((InfoBarViewModel)BindingContext).PropertyChanged -= InfoBarViewModel_PropertyChanged;
        }

       

        protected override bool OnBackButtonPressed()
        {
            // The content view gets the first chance to consume the press.
            if (((BasicView)MainContentView).OnBackButtonPressed())
                return true;

            if (base.OnBackButtonPressed())
                return true;

            if (IsRoot)
            {
                var systemService = SimpleIoc.Default.GetInstance<ISystemService>();
                // For example, a press 2000 ms after the toast gives a difference of 2000, which
                // is not above 3500, so false is returned and the press goes through.
                long currentTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
                long timeDifference = currentTime - lastPress;
                if (timeDifference > 3500)
                {
                    var translationService = SimpleIoc.Default.GetInstance<ITranslationService>();
                    systemService.ShowToast(translationService.Translate("press_to_exit"), false);
                    lastPress = currentTime;
                    // Consuming this press keeps the page open while the toast asks for another
                    // press.
                    return true;
                }
            }
            return false;
        }
    }
}
