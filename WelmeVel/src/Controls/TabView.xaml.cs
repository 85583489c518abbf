/*
 * Builds a tab strip from the bound Tabs list and shows one tab's content at a time. Assigning
 * Tabs makes OnTabsChanged rebuild the bar: it puts the first item into controlTabContent and adds
 * one TabButton per item with that item's position. Tapping a TabButton's Button runs its command,
 * which shows Tabs[index] and resets IsSelected on every button in the bar. Each IsSelected change
 * recolors that button's text and shows or hides its underline. The bound collection must
 * implement IList, and the command also casts it to IList<TabViewDataTemplate>.
 */
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabView : ContentView
    {
        /// <summary>
        /// Grey used for unselected tab text and as the default SelectedColor.
        /// </summary>
        private static readonly Color defaultColor = Color.FromHex("808080");

        public static readonly BindableProperty SelectedColorProperty =
            BindableProperty.Create(nameof(SelectedColor), typeof(Color), typeof(TabView), defaultColor, BindingMode.OneWay);
        public Color SelectedColor
        {
            get
            {
                return (Color)GetValue(SelectedColorProperty);
            }
            set
            {
                SetValue(SelectedColorProperty, value);
            }
        }

        public static readonly BindableProperty TabsProperty =
            BindableProperty.Create(nameof(Tabs), typeof(IEnumerable<TabViewDataTemplate>), typeof(TabView), null, BindingMode.OneWay, null, OnTabsChanged);
        public IEnumerable<TabViewDataTemplate> Tabs
        {
            get
            {
                return (IEnumerable<TabViewDataTemplate>)GetValue(TabsProperty);
            }
            set
            {
                SetValue(TabsProperty, value);
            }
        }

        private static void OnTabsChanged(BindableObject bindable, object oldValue, object newValue)
        {           
            var container = (TabView)bindable;
            // A null new value leaves the current bar and content as they were.
            if(container != null && newValue != null)
            {
                // Clearing first keeps a reassigned Tabs list from stacking new buttons after the
                // old ones.
                container.controlTabBar.Children.Clear();
                foreach(var item in (IEnumerable<TabViewDataTemplate>)newValue)
                {
                    // Positions come from IndexOf, so an item that appears twice gets the index of
                    // its first occurrence.
                    if(((IList)newValue).IndexOf(item) == 0)
                    {
                        container.controlTabContent.Content = item;
                    }
                    
                    container.controlTabBar.Children.Add(new TabButton(container, item.Header, ((IList)newValue).IndexOf(item)) 
                    {
                        // A new button's IsSelected starts false, so only the first button fires
                        // the change callback here. By then the constructor has already added the
                        // Button and BoxView that the callback uses.
                        IsSelected = ((IList)newValue).IndexOf(item) == 0
                    });
                }
            }
        }

        public TabView()
        {
            InitializeComponent();
        }

        private class TabButton : StackLayout
        {
            /// <summary>
            /// The callback runs only when the value actually changes, so setting the same value
            /// again does nothing.
            /// </summary>
            public static readonly BindableProperty IsSelectedProperty =
                BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabButton), false, BindingMode.OneWay, null, OnSelectedColorChanged);
            public bool IsSelected
            {
                get
                {
                    return (bool)GetValue(IsSelectedProperty);
                }
                set
                {
                    SetValue(IsSelectedProperty, value);
                }
            }

            private Command tabButtonCommand;
            private Command TabButtonCommand
            {
                get
                {                    
                    // Created once per button on first access. The lambda reads the container and
                    // index fields, which the constructor sets before it reads this property.
                    tabButtonCommand = tabButtonCommand ?? new Command(() => 
                    {
                        container.controlTabContent.Content = ((IList<TabViewDataTemplate>)container.Tabs)[index];
                        // Matches bar children against index by position. For example, tapping
                        // index 2 sets child 2 to true and all other children to false.
                        foreach(var child in container.controlTabBar.Children)
                        {
                            ((TabButton)child).IsSelected = container.controlTabBar.Children.IndexOf(child) == index;                           
                        }
                    });
                    return tabButtonCommand;
                }
            }

            /// <summary>
            /// Depends on the constructor's child order: Children[0] is the Button and Children[1]
            /// is the underline BoxView.
            /// </summary>
            private static void OnSelectedColorChanged(BindableObject bindable, object oldValue, object newValue)
            {
                var tabButton = (TabButton)bindable;
                if (tabButton != null)
                {
                    if ((bool)newValue)
                    {
                        ((Button)tabButton.Children[0]).TextColor = tabButton.container.SelectedColor;
                        ((BoxView)tabButton.Children[1]).IsVisible = true;
                    }
                    else
                    {
                        ((Button)tabButton.Children[0]).TextColor = defaultColor;
                        ((BoxView)tabButton.Children[1]).IsVisible = false;
                    }
                }
            }

            private readonly TabView container;
            private readonly int index;

            public TabButton(TabView container, string title, int index) 
            {

                this.container = container;
                this.index = index;

                Orientation = StackOrientation.Vertical;
                VerticalOptions = LayoutOptions.FillAndExpand;
                HorizontalOptions = LayoutOptions.FillAndExpand;

                // Must be added before the underline, because the selection callback reads
                // children by position.
                Children.Add(new Button
                {
                    Text = title,
                    TextColor = defaultColor,
                    FontSize = 20,
                    FontFamily = "Georgia",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent                                   
                });
                ((Button)Children[0]).Command = TabButtonCommand;

                // The -3 top margin pulls the 3-unit underline up against the button. Its color is
                // read from SelectedColor only once, here, and it starts visible only on the first
                // tab.
                Children.Add(new BoxView 
                { 
                    BackgroundColor = container.SelectedColor, 
                    HeightRequest = 3, 
                    Margin = new Thickness(0, -3, 0, 0), 
                    IsVisible = this.index == 0
                });                                   
            }
        }
    }
}
