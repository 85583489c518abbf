// Stand-in for Syncfusion.SfAutoComplete.XForms: an entry; typing at least MinimumPrefixCharacters
// lists up to MaximumSuggestion names of DataSource starting with it below it, and tapping one takes it.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public enum TextHighlightMode { MultipleOccurrence }

    public enum SuggestionMode { StartsWith }

    public enum AutoCompleteMode { Suggest }

    public class SfAutoComplete : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfAutoComplete), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfAutoComplete)b).Suggest());
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete), null);

        private readonly Entry entry = new Entry();
        private readonly StackLayout suggestions = new StackLayout();

        public SfAutoComplete()
        {
            entry.TextChanged += (s, e) => Text = e.NewTextValue;
            Content = new StackLayout { Spacing = 0, Children = { entry, suggestions } };
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string DisplayMemberPath { get; set; }
        public int MaximumSuggestion { get; set; } = 10;
        public int MinimumPrefixCharacters { get; set; } = 1;
        public SuggestionMode SuggestionMode { get; set; }
        public AutoCompleteMode AutoCompleteMode { get; set; }
        public TextHighlightMode TextHighlightMode { get; set; }
        public FontAttributes HighlightedTextFontAttributes { get; set; }
        public Color HighlightedTextColor { get; set; }
        public Color TextColor { get => entry.TextColor; set => entry.TextColor = value; }
        public string FontFamily { get => entry.FontFamily; set => entry.FontFamily = value; }
        public string DropDownItemFontFamily { get; set; }
        public double TextSize { get => entry.FontSize; set => entry.FontSize = value; }

        private void Suggest()
        {
            if (entry.Text != Text) entry.Text = Text;
            suggestions.Children.Clear();
            var text = Text ?? string.Empty;
            if (text.Length < MinimumPrefixCharacters || DataSource == null) return;
            var names = DataSource.Cast<object>()
                .Select(item => string.IsNullOrEmpty(DisplayMemberPath) ? item?.ToString() : item?.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString())
                .Where(name => name != null && name != text && name.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                .Take(MaximumSuggestion);
            foreach (var name in names)
            {
                var button = new Button { Text = name, FontFamily = DropDownItemFontFamily };
                button.Clicked += (s, e) => Text = name;
                suggestions.Children.Add(button);
            }
        }
    }
}
