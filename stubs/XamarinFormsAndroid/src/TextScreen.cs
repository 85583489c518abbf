// Stand-in for the renderers and the touch screen of Xamarin.Forms on Android (Xamarin.Forms.Platform.Android):
// the page on top is printed as numbered lines, and commands tap, type and set its elements on the UI thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class TextScreen
    {
        /// <summary>How long the UI thread must stay without queued work before the screen is printed.</summary>
        public static int QuietMilliseconds { get; set; } = 150;

        private static readonly List<Page> shown = new List<Page>();
        private static readonly List<Line> lines = new List<Line>();
        private static readonly List<object> alerts = new List<object>();
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        /// <summary>
        /// Prints the top screen, then runs one command a line from input and prints the screen again,
        /// until quit or the end of input.
        /// </summary>
        public static void Run(TextReader input, TextWriter output)
        {
            // The first screen waits for the app to set its main page.
            var starting = Stopwatch.StartNew();
            bool hasPage = false;
            while (!hasPage && starting.Elapsed < TimeSpan.FromSeconds(30))
                if (!Settle(output) || !OnUiThread(() => hasPage = Application.Current?.MainPage != null, output))
                    return;
            if (!Show(output))
                return;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                output.WriteLine("> " + line);
                string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                string command = parts[0].ToLowerInvariant();
                if (command == "quit")
                    return;
                if (command == "wait")
                {
                    // wait MS TEXT: until the screen shows TEXT, at most MS
                    int.TryParse(parts.Length > 1 ? parts[1] : "", out int ms);
                    var waited = Stopwatch.StartNew();
                    do
                        Thread.Sleep(parts.Length > 2 ? Math.Min(ms, 50) : ms);
                    while (parts.Length > 2 && waited.ElapsedMilliseconds < ms && !Shows(parts[2]));
                }
                else
                    OnUiThread(() => Execute(command, parts), output);
                if (!Show(output))
                    return;
            }
        }

        private static void Execute(string command, string[] parts)
        {
            switch (command)
            {
                case "tap":
                    Target(parts).Tap();
                    break;
                case "type":
                case "set":
                    // The value is the rest of the line after the number.
                    string value = parts.Length > 2 ? parts[2].Trim() : string.Empty;
                    Target(parts).Set(value);
                    break;
                case "back":
                    if (alerts.Count > 0)
                        Close(alerts[alerts.Count - 1], null);
                    else if (Forms.Context is FormsAppCompatActivity activity)
                        activity.OnBackPressed();
                    else
                        FormsAppCompatActivity.SendBackButtonPressed(Application.Current);
                    break;
                case "menu":
                    var flyout = Shown().OfType<FlyoutPage>().LastOrDefault();
                    if (flyout == null)
                        throw new CommandException("this screen has no menu");
                    flyout.IsPresented = !flyout.IsPresented;
                    break;
                case "sleep":
                    if (Forms.Context is Activity sleeping)
                    {
                        new Instrumentation().CallActivityOnPause(sleeping);
                        new Instrumentation().CallActivityOnStop(sleeping);
                    }
                    else
                        Application.Current.SendSleep();
                    break;
                case "resume":
                    if (Forms.Context is Activity resuming)
                    {
                        new Instrumentation().CallActivityOnRestart(resuming);
                        new Instrumentation().CallActivityOnStart(resuming);
                        new Instrumentation().CallActivityOnResume(resuming);
                    }
                    else
                        Application.Current.SendResume();
                    break;
                default:
                    throw new CommandException("unknown command: " + command);
            }
        }

        private static Line Target(string[] parts)
        {
            if (parts.Length < 2 || !int.TryParse(parts[1], out int n) || n < 1 || n > lines.Count)
                throw new CommandException("no element " + (parts.Length > 1 ? parts[1] : ""));
            return lines[n - 1];
        }

        /// <summary>Runs the action on the UI thread and waits; an exception is printed, as the log would show it.</summary>
        private static bool OnUiThread(Action action, TextWriter output)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                new Handler(Looper.MainLooper).Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(TimeSpan.FromSeconds(60)))
                {
                    output.WriteLine("! the UI thread does not answer");
                    return false;
                }
            }
            while (error?.InnerException != null && (error is System.Reflection.TargetInvocationException || error is AggregateException))
                error = error.InnerException;
            if (error is CommandException)
                output.WriteLine("! " + error.Message);
            else if (error != null)
                output.WriteLine("! " + error.GetType().Name + ": " + error.Message + " " + error.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => !l.StartsWith("at System.")));
            return true;
        }

        /// <summary>
        /// Waits until the UI thread has had no queued work for QuietMilliseconds, or 5 s at most
        /// (a timer may keep it busy).
        /// </summary>
        private static bool Settle(TextWriter output)
        {
            var quiet = Stopwatch.StartNew();
            var longest = Stopwatch.StartNew();
            while (quiet.ElapsedMilliseconds < QuietMilliseconds && longest.ElapsedMilliseconds < 5000)
            {
                if (!OnUiThread(() => { }, output))
                    return false;
                if (!Looper.MainLooper.Queue.IsIdle)
                    quiet.Restart();
                Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>
        /// The pages on screen, outermost first: the top modal page or else the main page, then the
        /// current pages inside it; a flyout page has its menu and its detail on screen.
        /// </summary>
        private static List<Page> Shown()
        {
            var app = Application.Current;
            return Shown(app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage);
        }

        /// <summary>
        /// The pages under the open dialogs: a dialog is drawn over its page, which stays on screen
        /// (it neither disappears nor appears again).
        /// </summary>
        private static List<Page> UnderDialogs()
        {
            var app = Application.Current;
            var modals = app?.NavigationProxy.ModalStack.ToList() ?? new List<Page>();
            int count = modals.Count;
            while (count > 0 && IsDialogHost(modals[count - 1]))
                count--;
            return count == modals.Count ? new List<Page>() : Shown(count > 0 ? modals[count - 1] : app.MainPage);
        }

        private static bool IsDialogHost(Page page) => !page.GetType().IsPublic && page is ContentPage host && host.Content != null;

        private static List<Page> Shown(Page page)
        {
            var result = new List<Page>();
            while (page != null)
            {
                result.Add(page);
                if (page is FlyoutPage flyout)
                {
                    result.Add(flyout.Flyout);
                    page = flyout.Detail;
                }
                else
                    page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return result;
        }

        /// <summary>The page printed: the menu while it is shown, else the innermost page.</summary>
        private static Page Top(List<Page> shown)
        {
            var flyout = shown.OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented);
            return flyout?.Flyout ?? shown[shown.Count - 1];
        }

        private static bool Shows(string text)
        {
            var screen = new StringWriter();
            return Show(screen) && screen.ToString().Contains(text);
        }

        /// <summary>
        /// Once the UI thread settles, puts the pages now on top on screen as the renderers do (they
        /// appear and are laid out), until no page changes; then prints the screen.
        /// </summary>
        private static bool Show(TextWriter output)
        {
            bool changed = true;
            for (int round = 0; changed && round < 10; round++)
                if (!Settle(output) || !OnUiThread(() => changed = PutOnScreen(), output))
                    return false;
            return OnUiThread(() => Print(output), output);
        }

        /// <summary>Pages leaving the screen disappear, innermost first; new ones appear, outermost first. True if any did.</summary>
        private static bool PutOnScreen()
        {
            var now = Shown();
            var live = UnderDialogs().Concat(now).ToList();
            var leaving = shown.AsEnumerable().Reverse().Except(live).ToList();
            var appearing = live.Except(shown).ToList();
            foreach (var page in leaving)
                page.SendDisappearing();
            shown.Clear();
            shown.AddRange(live);
            foreach (var page in appearing)
                page.SendAppearing();
            if (now.Count > 0)
            {
                var screen = new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);
                OnPlatform(now[0]);
                foreach (var flyout in Descendants(now[0]).OfType<IFlyoutPageController>())
                    flyout.FlyoutBounds = flyout.DetailBounds = screen;
                now[0].Layout(screen);
            }
            return leaving.Count + appearing.Count > 0;
        }

        private static void Print(TextWriter output)
        {
            var now = Shown();
            lines.Clear();
            if (alerts.Count > 0)
            {
                PrintAlert(output, alerts[alerts.Count - 1]);
                return;
            }
            if (now.Count == 0)
            {
                output.WriteLine("== (no page) ==");
                return;
            }
            var top = Top(now);
            output.WriteLine("== " + Title(top) + " ==");
            foreach (var item in top.ToolbarItems)
                Add(output, item, "Button", item.Text, tap: ((IMenuItemController)item).Activate);
            Walk(output, top, false);
        }

        /// <summary>The page's title, else its name; a page that only hosts a view (a dialog's) is named after the view.</summary>
        private static string Title(Page page)
        {
            if (!string.IsNullOrEmpty(page.Title))
                return page.Title;
            return IsDialogHost(page) ? ((ContentPage)page).Content.GetType().Name : page.GetType().Name;
        }

        /// <summary>Page.DisplayAlert and DisplayActionSheet open a dialog over the screen, as Android's alert dialog.</summary>
        internal static void SubscribeToAlerts()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alerts, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(alerts, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, args) => alerts.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(alerts, Page.ActionSheetSignalName, (page, args) => alerts.Add(args));
        }

        private static void PrintAlert(TextWriter output, object alert)
        {
            if (alert is AlertArguments args)
            {
                output.WriteLine("== " + args.Title + " ==");
                Add(output, args, "Label", args.Message);
                if (args.Cancel != null)
                    Add(output, args, "Button", args.Cancel, tap: () => Close(args, false));
                if (args.Accept != null)
                    Add(output, args, "Button", args.Accept, tap: () => Close(args, true));
            }
            else if (alert is ActionSheetArguments sheet)
            {
                output.WriteLine("== " + sheet.Title + " ==");
                foreach (var button in new[] { sheet.Destruction }.Concat(sheet.Buttons ?? new string[0]).Concat(new[] { sheet.Cancel }).Where(b => b != null))
                    Add(output, sheet, "Button", button, tap: () => Close(sheet, button));
            }
        }

        /// <summary>Closes a dialog with the answer; back (null) cancels it.</summary>
        private static void Close(object alert, object answer)
        {
            alerts.Remove(alert);
            if (alert is AlertArguments args)
                args.SetResult((bool?)answer ?? false);
            else if (alert is ActionSheetArguments sheet)
                sheet.SetResult((string)answer ?? sheet.Cancel);
        }

        private static void Walk(TextWriter output, Element element, bool inTappable)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible || visual.Opacity <= 0)
                    return;
            }
            bool tappable = element is View view && !view.InputTransparent && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            switch (element)
            {
                case Label label:
                    if (tappable || label.FormattedText?.Spans.Any(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) == true)
                        Add(output, label, "Button", Text(label), tap: () => Tap(label));
                    else if (!inTappable)
                        Add(output, label, "Label", Text(label));
                    return;
                case Button button:
                    Add(output, button, "Button", button.Text ?? Source(button.ImageSource), tap: () => Press(button));
                    return;
                case ImageButton imageButton:
                    Add(output, imageButton, "Button", Source(imageButton.Source), tap: () => Press(imageButton));
                    return;
                case InputView input when input is Entry || input is Editor || input is SearchBar:
                    string shownText = input is Entry entry && entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : Text(input);
                    Add(output, input, input.GetType().Name + "(" + input.Placeholder + ")", shownText, tap: () => Focus(input), set: text => Type(input, text));
                    return;
                case Switch toggle:
                    // Set as the renderer sets it, so a one-way binding stays.
                    Add(output, toggle, "Switch", toggle.IsToggled ? "on" : "off", tap: () => ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled),
                        set: v => ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, On(v)));
                    return;
                case CheckBox check:
                    Add(output, check, "CheckBox", check.IsChecked ? "on" : "off", tap: () => check.IsChecked = !check.IsChecked, set: v => check.IsChecked = On(v));
                    return;
                case RadioButton radio:
                    Add(output, radio, "RadioButton", radio.Content + (radio.IsChecked ? " (on)" : ""), tap: () => radio.IsChecked = true);
                    return;
                case Slider slider:
                    Add(output, slider, "Slider", Number(slider.Value), set: v =>
                    {
                        ((ISliderController)slider).SendDragStarted();
                        slider.Value = double.Parse(v, CultureInfo.InvariantCulture);
                        ((ISliderController)slider).SendDragCompleted();
                    });
                    return;
                case Stepper stepper:
                    Add(output, stepper, "Stepper", Number(stepper.Value), set: v => stepper.Value = double.Parse(v, CultureInfo.InvariantCulture));
                    return;
                case Picker picker:
                    Add(output, picker, string.IsNullOrEmpty(picker.Title) ? "Picker" : "Picker(" + picker.Title + ")", picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "",
                        set: v => picker.SelectedIndex = picker.Items.IndexOf(v) >= 0 || !int.TryParse(v, out int i) ? picker.Items.IndexOf(v) : i);
                    return;
                case DatePicker date:
                    Add(output, date, "DatePicker", date.Date.ToString(date.Format), set: v => date.Date = DateTime.Parse(v, CultureInfo.InvariantCulture));
                    return;
                case TimePicker time:
                    Add(output, time, "TimePicker", DateTime.Today.Add(time.Time).ToString(time.Format), set: v => time.Time = TimeSpan.Parse(v, CultureInfo.InvariantCulture));
                    return;
                case Image image:
                    if (tappable)
                        Add(output, image, "Button", Source(image.Source), tap: () => Tap(image));
                    else if (!inTappable)
                        Add(output, image, "Image", Source(image.Source));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Add(output, busy, "ActivityIndicator", "running");
                    return;
                case ProgressBar progress:
                    Add(output, progress, "ProgressBar", Number(progress.Progress));
                    return;
                case WebView web:
                    Add(output, web, "WebView", (web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html);
                    return;
                case ListView list:
                    var controller = (IListViewController)list;
                    if (controller.HeaderElement != null)
                        Walk(output, controller.HeaderElement, inTappable);
                    int row = 0;
                    foreach (var cell in list.TemplatedItems.ToList())
                    {
                        int index = row++;
                        var content = (cell as ViewCell)?.View;
                        if (content != null)
                            OnPlatform(content);
                        string texts = cell is TextCell textCell ? string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t))) : Texts(content);
                        AddItem(output, cell, content, texts + (cell.BindingContext != null && Equals(cell.BindingContext, list.SelectedItem) ? " (selected)" : ""), () => list.NotifyRowTapped(index, cell));
                    }
                    if (controller.FooterElement != null)
                        Walk(output, controller.FooterElement, inTappable);
                    return;
                case CarouselView carousel:
                    var pages = (carousel.ItemsSource ?? new object[0]).Cast<object>().Select(item => ItemView(carousel, item)).ToList();
                    Add(output, carousel, "CarouselView", carousel.Position + " of " + pages.Count, set: v => carousel.Position = int.Parse(v, CultureInfo.InvariantCulture));
                    if (carousel.Position >= 0 && carousel.Position < pages.Count)
                        Walk(output, pages[carousel.Position], inTappable);
                    return;
                case ItemsView items:
                    var source = (items.ItemsSource ?? new object[0]).Cast<object>().ToList();
                    if (source.Count == 0 && items.EmptyView is string empty)
                        Add(output, items, "Label", empty);
                    foreach (var item in source)
                    {
                        var content = ItemView(items, item);
                        bool selected = items is SelectableItemsView selectable && (Equals(selectable.SelectedItem, item) || selectable.SelectedItems?.Contains(item) == true);
                        AddItem(output, content, content, Texts(content) + (selected ? " (selected)" : ""), () => Select(items, item));
                    }
                    return;
                case Layout<View> layout when BindableLayout.GetItemsSource(layout) != null:
                    foreach (var child in layout.Children.Where(c => c.IsVisible && c.Opacity > 0))
                        AddItem(output, child, child, Texts(child), () => { });
                    return;
            }
            if (tappable && !inTappable)
                Add(output, element, "Button", Texts(element), tap: () => Tap((View)element));
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(output, child, inTappable || tappable);
        }

        private static void Add(TextWriter output, object element, string kind, string text, Action tap = null, Action<string> set = null)
        {
            bool enabled = !(element is VisualElement visual) || visual.IsEnabled;
            lines.Add(new Line
            {
                Tap = () => { if (enabled) (tap ?? throw new CommandException(kind + " cannot be tapped"))(); },
                Set = v => { if (enabled) (set ?? throw new CommandException(kind + " takes no value"))(v); },
            });
            output.WriteLine("[" + lines.Count + "] " + kind + ": " + OneLine(text) + (enabled ? "" : " (disabled)"));
        }

        /// <summary>
        /// One line for a list item: a tap goes to the first thing in it that takes taps, else selects
        /// the item; a value goes to what in it takes one. Each further thing in it that takes taps
        /// gets a line of its own after it.
        /// </summary>
        private static void AddItem(TextWriter output, object element, View content, string texts, Action select)
        {
            var touchable = content == null ? new List<Element>() : Descendants(content, true).ToList();
            var tappables = touchable.Where(e => e is Button || e is ImageButton || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())).ToList();
            var inner = tappables.FirstOrDefault();
            var settable = touchable.FirstOrDefault(e => e is Switch || e is CheckBox || e is Slider || e is Stepper || e is Picker || e is InputView);
            lines.Add(new Line
            {
                Tap = () =>
                {
                    if (inner != null)
                        Press(inner);
                    else
                        select();
                },
                Set = v =>
                {
                    if (settable is Switch s) ((IElementController)s).SetValueFromRenderer(Switch.IsToggledProperty, On(v));
                    else if (settable is CheckBox c) c.IsChecked = On(v);
                    else if (settable is Slider slider) slider.Value = double.Parse(v, CultureInfo.InvariantCulture);
                    else if (settable is Stepper stepper) stepper.Value = double.Parse(v, CultureInfo.InvariantCulture);
                    else if (settable is Picker picker) picker.SelectedIndex = picker.Items.IndexOf(v);
                    else if (settable is InputView input) Type(input, v);
                    else throw new CommandException("the item takes no value");
                },
            });
            output.WriteLine("[" + lines.Count + "] Item: " + OneLine(texts));
            foreach (var other in tappables.Skip(1))
                Add(output, other, "Button", other is Button b && string.IsNullOrEmpty(b.Text) ? Source(b.ImageSource) : other is ImageButton i ? Source(i.Source) : Texts(other),
                    tap: () => Press(other));
        }

        private static void OnPlatform(Element element)
        {
            foreach (var visual in Descendants(element).OfType<VisualElement>())
                visual.IsPlatformEnabled = true;
        }

        /// <summary>The element and the visible ones below it; with touchable, none that lets touches through.</summary>
        private static IEnumerable<Element> Descendants(Element element, bool touchable = false)
        {
            if (touchable && element is VisualElement transparent && transparent.InputTransparent)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                if (!(child is VisualElement v) || v.IsVisible && v.Opacity > 0)
                    foreach (var d in Descendants(child, touchable))
                        yield return d;
        }

        /// <summary>The view an items view shows for an item, made from its template once and kept.</summary>
        private static View ItemView(ItemsView items, object item)
        {
            var views = itemViews.GetOrCreateValue(items);
            if (!views.TryGetValue(item ?? items, out var view))
            {
                var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = items;
                views[item ?? items] = view;
            }
            OnPlatform(view);
            var size = Device.Info.ScaledScreenSize;
            view.Layout(new Rectangle(0, 0, items.Width > 0 ? items.Width : size.Width, items.Height > 0 ? items.Height : size.Height));
            return view;
        }

        private static void Select(ItemsView items, object item)
        {
            if (!(items is SelectableItemsView selectable) || selectable.SelectionMode == SelectionMode.None)
                return;
            if (selectable.SelectionMode == SelectionMode.Single)
                selectable.SelectedItem = item;
            else if (selectable.SelectedItems.Contains(item))
                selectable.SelectedItems.Remove(item);
            else
                selectable.SelectedItems.Add(item);
        }

        /// <summary>A touch on a button (pressed, released, clicked), else a tap on the view.</summary>
        private static void Press(Element control)
        {
            if (control is IButtonController button)
            {
                button.SendPressed();
                button.SendReleased();
                button.SendClicked();
            }
            else
                Tap((View)control);
        }

        private static void Tap(View view)
        {
            var gestures = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (gestures.Count == 0 && view is Label label && label.FormattedText != null)
                gestures = label.FormattedText.Spans.SelectMany(s => s.GestureRecognizers.OfType<TapGestureRecognizer>()).Take(1).ToList();
            foreach (var gesture in gestures)
                gesture.SendTapped(view);
        }

        private static void Focus(VisualElement element)
        {
            ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        /// <summary>Typing: the field gets the focus, its text is replaced, and the focus leaves it.</summary>
        private static void Type(InputView input, string text)
        {
            Focus(input);
            input.Text = text;
            ((IVisualElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        private static string OneLine(string text) => text?.Replace("\r\n", " ").Replace('\n', ' ');

        private static bool On(string value) => value == "on" || value == "1" || bool.TryParse(value, out bool b) && b;

        private static string Number(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        private static string Text(Element element)
        {
            switch (element)
            {
                case Label label when label.TextType == TextType.Html && label.Text != null:
                    // Shown as Android shows HTML: its text without the tags.
                    return WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(label.Text, "<[^>]+>", " "), @"\s+", " ").Trim());
                case Label label: return label.Text ?? label.FormattedText?.ToString();
                case InputView input: return input.Text;
                default: return null;
            }
        }

        /// <summary>The texts a view shows, joined: labels, buttons, images, entries, switches.</summary>
        private static string Texts(Element element)
        {
            if (element == null)
                return string.Empty;
            var texts = new List<string>();
            foreach (var e in Descendants(element))
            {
                string text = e is Button b ? b.Text : e is Image i ? Source(i.Source) : e is Switch s ? (s.IsToggled ? "on" : "off") : e is CheckBox c ? (c.IsChecked ? "on" : "off") : Text(e);
                if (!string.IsNullOrEmpty(text))
                    texts.Add(text);
            }
            return string.Join(" | ", texts);
        }

        private static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case FontImageSource font: return "icon " + string.Join(" ", (font.Glyph ?? "").Select(c => "U+" + ((int)c).ToString("X4")));
                case null: return string.Empty;
                default: return source.GetType().Name;
            }
        }

        /// <summary>A command that does not fit the screen.</summary>
        private sealed class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        private sealed class Line
        {
            public Action Tap;
            public Action<string> Set;
        }
    }
}
