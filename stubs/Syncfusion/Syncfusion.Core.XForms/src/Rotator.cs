// Stand-in for Syncfusion.SfRotator.XForms: shows the item at SelectedIndex through the item template.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    public enum DotPlacement { OutSide }

    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), null, propertyChanged: (b, o, n) => ((SfRotator)b).ShowItem());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfRotator), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfRotator)b).ShowItem());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfRotator), null, propertyChanged: (b, o, n) => ((SfRotator)b).ShowItem());

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public bool EnableLooping { get; set; }
        public bool EnableSwiping { get; set; }
        public DotPlacement DotPlacement { get; set; }
        public Color DotsBorderColor { get; set; }
        public Color SelectedDotColor { get; set; }
        public Color UnselectedDotColor { get; set; }

        private void ShowItem()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            if (item == null || template == null) { Content = null; return; }
            var view = template.CreateContent() as View;
            if (view != null) view.BindingContext = item;
            Content = view;
        }
    }
}
