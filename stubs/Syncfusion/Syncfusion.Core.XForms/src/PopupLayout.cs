// Stand-in for Syncfusion.XForms.PopupLayout: the popup is built from its templates and laid over the content while IsOpen.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    [ContentProperty(nameof(Content))]
    public class SfPopupLayout : Grid
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfPopupLayout), null, propertyChanged: OnContentChanged);
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay, propertyChanged: OnIsOpenChanged);

        private View popup;

        public event EventHandler Closed;

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public PopupView PopupView { get; set; } = new PopupView();

        private static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (SfPopupLayout)bindable;
            if (oldValue is View old) layout.Children.Remove(old);
            if (newValue is View view) layout.Children.Insert(0, view);
        }

        private static void OnIsOpenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (SfPopupLayout)bindable;
            if ((bool)newValue)
            {
                layout.popup = layout.PopupView.Build();
                layout.Children.Add(layout.popup);
            }
            else
            {
                if (layout.popup != null) layout.Children.Remove(layout.popup);
                layout.popup = null;
                layout.Closed?.Invoke(layout, EventArgs.Empty);
            }
        }
    }

    public class PopupView : BindableObject
    {
        public DataTemplate ContentTemplate { get; set; }
        public DataTemplate FooterTemplate { get; set; }

        internal View Build()
        {
            var layout = new StackLayout { BackgroundColor = Color.White };
            if (ContentTemplate?.CreateContent() is View content) layout.Children.Add(content);
            if (FooterTemplate?.CreateContent() is View footer) layout.Children.Add(footer);
            return layout;
        }
    }
}
