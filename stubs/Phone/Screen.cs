// Stand-in for the phone's display and touch: prints the shown page as text and carries out taps, typing and the back button.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Svg;

namespace CaltaNia.Phone
{
    public sealed class Screen
    {
        /// <summary>
        /// Something on the screen a finger can reach: the words it shows and what touching it does.
        /// </summary>
        sealed class Target
        {
            public List<string> Names = new List<string>();
            public Action Touch;
        }

        readonly List<string> toasts = new List<string>();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        readonly ConditionalWeakTable<CarouselView, object> carousels = new ConditionalWeakTable<CarouselView, object>();
        static readonly MethodInfo addLogicalChild = typeof(ItemsView).GetMethod("AddLogicalChild", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        List<Target> targets = new List<Target>();
        Page shown;

        public bool Closed { get; set; }

        public Screen()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => alerts.Add(args));
        }

        public void Toast(string message) => toasts.Add(message);

        static Application App => Application.Current;

        /// <summary>
        /// The pages on the display, bottom first: the main page and the modal pages over it.
        /// </summary>
        static List<Page> Stack()
        {
            var pages = new List<Page>();
            if (App?.MainPage == null)
                return pages;
            pages.Add(App.MainPage);
            pages.AddRange(App.MainPage.Navigation.ModalStack);
            return pages;
        }

        static Page Visible(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation when navigation.CurrentPage != null:
                    return Visible(navigation.CurrentPage);
                case TabbedPage tabbed when tabbed.CurrentPage != null:
                    return Visible(tabbed.CurrentPage);
                default:
                    return page;
            }
        }

        /// <summary>
        /// Does what the platform does once things settle: pages get their platform and the page
        /// that came on top hears Appearing. Tells whether another page came on top.
        /// </summary>
        public bool Update()
        {
            var stack = Stack();
            foreach (var page in stack)
                if (!page.IsPlatformEnabled)
                    page.IsPlatformEnabled = true;
            var top = stack.Count == 0 ? null : Visible(stack[stack.Count - 1]);
            if (top == shown)
                return false;
            var previous = shown;
            shown = top;
            previous?.SendDisappearing();
            top?.SendAppearing();
            return true;
        }

        public string Render()
        {
            var lines = new List<string>();
            targets = new List<Target>();
            var stack = Stack();
            if (stack.Count == 0)
                lines.Add("(no page)");
            // Pages covered by another page are not seen; a dialog lets the page under it show.
            int first = stack.Count - 1;
            while (first > 0 && IsDialog(stack[first]))
                first--;
            for (int i = Math.Max(first, 0); i < stack.Count; i++)
            {
                var page = Visible(stack[i]);
                // Only the page on top takes touches; the ones under it are printed for context.
                var pageTargets = new List<Target>();
                lines.Add("=== " + PageName(page) + " ===");
                Walk(page, lines, "", pageTargets);
                if (i == stack.Count - 1)
                    targets = pageTargets;
            }
            foreach (var alert in alerts)
            {
                lines.Add("!!! " + alert.Title + ": " + alert.Message);
                var buttons = new List<string>();
                if (alert.Accept != null)
                    buttons.Add(alert.Accept);
                if (alert.Cancel != null)
                    buttons.Add(alert.Cancel);
                lines.Add("!!! " + string.Join(" ", buttons.Select(b => "[" + b + "]")));
            }
            if (alerts.Count > 0)
                targets = AlertTargets();
            foreach (var toast in toasts)
                lines.Add("~~~ " + toast);
            toasts.Clear();
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// A dialog is shown in a host page whose content holds the dialog view.
        /// </summary>
        static View DialogView(Page page) =>
            page is ContentPage host && host.Content is AbsoluteLayout layout && layout.Children.Count > 1
                && layout.Children[1] is ContentView frame ? frame.Content : null;

        static bool IsDialog(Page page) => DialogView(page) != null;

        static string PageName(Page page)
        {
            var dialog = DialogView(page);
            if (dialog != null)
                return dialog.GetType().Name + " (dialog)";
            return page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title);
        }

        List<Target> AlertTargets()
        {
            var alert = alerts[0];
            var list = new List<Target>();
            if (alert.Accept != null)
                list.Add(new Target { Names = { alert.Accept }, Touch = () => { alerts.Remove(alert); alert.SetResult(true); } });
            if (alert.Cancel != null)
                list.Add(new Target { Names = { alert.Cancel }, Touch = () => { alerts.Remove(alert); alert.SetResult(false); } });
            return list;
        }

        void Walk(Element element, List<string> lines, string indent, List<Target> found)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            int start = lines.Count;
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        lines.Add(indent + text.Trim());
                        AddTouch(found, label, text.Trim());
                    }
                    return;
                case Button button:
                    lines.Add(indent + "[" + button.Text + "]" + (button.IsEnabled ? "" : " (disabled)"));
                    found.Add(new Target { Names = Names(button, button.Text), Touch = () => { if (button.IsEnabled) button.SendClicked(); } });
                    return;
                case ImageButton imageButton:
                    var imageName = Name(imageButton) ?? SourceName(imageButton.Source) ?? "image";
                    lines.Add(indent + "[" + imageName + "]" + (imageButton.IsEnabled ? "" : " (disabled)"));
                    found.Add(new Target { Names = Names(imageButton, SourceName(imageButton.Source)), Touch = () => { if (imageButton.IsEnabled) imageButton.SendClicked(); } });
                    return;
                case InputView input:
                    var value = input.Text;
                    var placeholder = input is Entry entry ? entry.Placeholder : (input as Editor)?.Placeholder;
                    lines.Add(indent + "<" + (Name(input) ?? placeholder ?? "entry") + ": "
                        + (string.IsNullOrEmpty(value) ? "(" + placeholder + ")" : (input is Entry e && e.IsPassword ? "***" : value)) + ">");
                    return;
                case Syncfusion.XForms.ComboBox.SfComboBox combo:
                    WalkCombo(combo, lines, indent, found);
                    return;
                case Picker picker:
                    lines.Add(indent + "<" + (Name(picker) ?? picker.Title ?? "picker") + ": "
                        + (picker.SelectedItem?.ToString() ?? "(" + picker.Title + ")") + "> choose: " + string.Join(", ", picker.Items));
                    return;
                case Switch toggle:
                    lines.Add(indent + "(" + (toggle.IsToggled ? "on" : "off") + " " + (Name(toggle) ?? "switch") + ")");
                    found.Add(new Target { Names = Names(toggle), Touch = () => toggle.IsToggled = !toggle.IsToggled });
                    return;
                case CaltaNia.Controls.CustomSwitch custom:
                    lines.Add(indent + "(" + (custom.IsToggled ? "on" : "off") + " " + (Name(custom) ?? "switch") + ")");
                    found.Add(new Target { Names = Names(custom), Touch = () => custom.IsToggled = !custom.IsToggled });
                    return;
                case CheckBox check:
                    lines.Add(indent + "(" + (check.IsChecked ? "x" : " ") + " " + (Name(check) ?? "check") + ")");
                    found.Add(new Target { Names = Names(check), Touch = () => check.IsChecked = !check.IsChecked });
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        lines.Add(indent + "(loading)");
                    return;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView barcode:
                    if (barcode.Opacity > 0 && !string.IsNullOrEmpty(barcode.BarcodeValue))
                        lines.Add(indent + "(" + barcode.BarcodeFormat + " " + barcode.BarcodeValue + ")");
                    return;
                case WebView web:
                    WalkWeb(web, lines, indent, found);
                    return;
                case Map map:
                    WalkMap(map, lines, indent, found);
                    return;
                case ListView list:
                    WalkListView(list, lines, indent, found);
                    return;
                case CarouselView carousel:
                    WalkCarousel(carousel, lines, indent, found);
                    return;
                case ItemsView items:
                    WalkItems(items, lines, indent, found);
                    return;
                case RefreshView refresh:
                    lines.Add(indent + "[refresh]" + (refresh.IsRefreshing ? " (refreshing)" : ""));
                    found.Add(new Target { Names = Names(refresh, "refresh"), Touch = () => refresh.IsRefreshing = true });
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, lines, indent, found);
            // A view that answers taps but shows no words of its own is shown by its name or image.
            if (element is View view && Tapper(view) == view && lines.Count == start && !(element is Page))
            {
                var name = Name(view) ?? ImageIn(view) ?? "tap";
                lines.Add(indent + "[" + name + "]");
                found.Add(new Target { Names = Names(view, ImageIn(view)), Touch = () => Tap(view) });
            }
        }

        void AddTouch(List<Target> found, Label label, string text)
        {
            var tapper = Tapper(label);
            if (tapper != null)
                found.Add(new Target { Names = Names(label, text), Touch = () => Tap(tapper) });
        }

        /// <summary>
        /// The view itself, or the nearest view above it, that has a tap gesture.
        /// </summary>
        static View Tapper(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return view;
            return null;
        }

        static void Tap(View view)
        {
            // One touch fires every tap recognizer, whatever its NumberOfTapsRequired, whereas on
            // a real device a recognizer that asks for two taps fires only on a double tap.
            foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                gesture.SendTapped(view);
        }

        void WalkItem(View itemView, string indent, List<string> lines, List<Target> found, Action touchItem)
        {
            var itemLines = new List<string>();
            var itemTargets = new List<Target>();
            Walk(itemView, itemLines, "", itemTargets);
            if (itemLines.Count == 0)
                itemLines.Add("(item)");
            lines.Add(indent + "- " + itemLines[0]);
            lines.AddRange(itemLines.Skip(1).Select(l => indent + "  " + l));
            found.AddRange(itemTargets);
            if (touchItem != null)
                found.Add(new Target { Names = itemLines.ToList(), Touch = touchItem });
        }

        void WalkListView(ListView list, List<string> lines, string indent, List<Target> found)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // All rows are built and listed, not just those that fit on the display, unlike a real
            // ListView, which makes rows only as they scroll into view.
            for (int i = 0; i < cells.Count; i++)
            {
                int index = i;
                var cell = cells[i];
                var view = (cell as ViewCell)?.View ?? new Label { Text = (cell as TextCell)?.Text ?? cell.BindingContext?.ToString() };
                WalkItem(view, indent, lines, found, () => list.NotifyRowTapped(index, cell));
            }
        }

        void WalkCarousel(CarouselView carousel, List<string> lines, string indent, List<Target> found)
        {
            if (!carousels.TryGetValue(carousel, out _))
            {
                carousels.Add(carousel, null);
                // Position is set at once, with no scrolling and no Scrolled events, whereas a
                // real CarouselView scrolls to the item, animated unless ScrollTo asked it not to
                // animate.
                carousel.ScrollToRequested += (sender, args) =>
                {
                    var items = Items(carousel);
                    var index = args.Mode == ScrollToMode.Position ? args.Index : items.IndexOf(args.Item);
                    if (index >= 0 && index < items.Count)
                        carousel.Position = index;
                };
            }
            var list = Items(carousel);
            if (list.Count == 0)
                return;
            var position = Math.Max(0, Math.Min(carousel.Position, list.Count - 1));
            lines.Add(indent + "(" + (position + 1) + " of " + list.Count + ")");
            Walk(Realize(carousel, list[position]), lines, indent, found);
        }

        void WalkItems(ItemsView items, List<string> lines, string indent, List<Target> found)
        {
            var list = Items(items);
            if (list.Count == 0)
            {
                if (items.EmptyView is string empty)
                    lines.Add(indent + empty);
                else if (items.EmptyView is View emptyView)
                    Walk(emptyView, lines, indent, found);
                return;
            }
            foreach (var item in list)
            {
                Action touch = null;
                if (items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                    touch = () => selectable.SelectedItem = item;
                WalkItem(Realize(items, item), indent, lines, found, touch);
            }
        }

        static List<object> Items(ItemsView items) => items.ItemsSource?.Cast<object>().Where(i => i != null).ToList() ?? new List<object>();

        /// <summary>
        /// Builds the view of an item once, as the platform's list does, and keeps it.
        /// </summary>
        View Realize(ItemsView items, object item)
        {
            // Each item's view is kept for as long as the list lives, whereas a real
            // CollectionView reuses a few views and rebinds them as items scroll past.
            var cache = realized.GetOrCreateValue(items);
            if (cache.TryGetValue(item, out var view))
                return view;
            var template = items.ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, items);
            view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
            view.BindingContext = item;
            addLogicalChild.Invoke(items, new object[] { view });
            cache[item] = view;
            return view;
        }

        /// <summary>
        /// A combo box shows its choice; a tap opens its list, whose items can then be tapped.
        /// </summary>
        void WalkCombo(Syncfusion.XForms.ComboBox.SfComboBox combo, List<string> lines, string indent, List<Target> found)
        {
            var choice = combo.SelectedItem != null ? combo.DisplayText(combo.SelectedItem) : combo.Text;
            lines.Add(indent + "<" + (Name(combo) ?? combo.Watermark) + ": " + (string.IsNullOrEmpty(choice) ? "(" + combo.Watermark + ")" : choice) + ">");
            found.Add(new Target { Names = Names(combo, combo.Watermark), Touch = () => combo.IsDropDownOpen = !combo.IsDropDownOpen });
            if (!combo.IsDropDownOpen)
                return;
            foreach (var item in combo.FilteredItems)
            {
                View view;
                if (combo.ItemTemplate != null)
                {
                    view = (View)combo.ItemTemplate.CreateContent();
                    view.BindingContext = item;
                }
                else
                    view = new Label { Text = combo.DisplayText(item) };
                WalkItem(view, indent, lines, new List<Target>(), null);
                found.Add(new Target { Names = { combo.DisplayText(item) }, Touch = () => { combo.SelectedItem = item; combo.IsDropDownOpen = false; } });
            }
        }

        static readonly System.Net.Http.HttpClient web = new System.Net.Http.HttpClient();
        readonly Dictionary<string, string> pages = new Dictionary<string, string>();

        /// <summary>
        /// A web page shows its text; its links and form buttons can be tapped: the view hears
        /// Navigating for the address they lead to and loads it unless that is cancelled.
        /// </summary>
        void WalkWeb(WebView view, List<string> lines, string indent, List<Target> found)
        {
            var url = (view.Source as UrlWebViewSource)?.Url;
            lines.Add(indent + "(web page " + url + ")");
            if (string.IsNullOrEmpty(url))
                return;
            if (!pages.TryGetValue(url, out var html))
            {
                // The page is fetched with HttpClient, and only its text and links are read;
                // unlike a real WebView, no script runs, no styles apply and nothing is drawn.
                try { html = web.GetStringAsync(url).GetAwaiter().GetResult(); }
                catch (Exception e) { html = "<p>" + e.Message + "</p>"; }
                pages[url] = html;
            }
            var text = System.Text.RegularExpressions.Regex.Replace(html, "<(script|style|title)[^>]*>.*?</\\1>|<[^>]+>", "\n", System.Text.RegularExpressions.RegexOptions.Singleline);
            foreach (var line in text.Split('\n').Select(l => System.Net.WebUtility.HtmlDecode(l).Trim()).Where(l => l.Length > 0))
                lines.Add(indent + "  " + line);
            var form = System.Text.RegularExpressions.Regex.Match(html, "<form[^>]*action=\"([^\"]*)\"");
            var links = System.Text.RegularExpressions.Regex.Matches(html, "<a[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>|<button[^>]*>(.*?)</button>");
            foreach (System.Text.RegularExpressions.Match link in links)
            {
                // A form button leads to the form's action address and sends no field values,
                // whereas a browser would submit the form's fields.
                var target = link.Groups[1].Success ? link.Groups[1].Value : form.Groups[1].Value;
                var address = new Uri(new Uri(url), target).ToString();
                var label = link.Groups[1].Success ? link.Groups[2].Value : link.Groups[3].Value;
                lines.Add(indent + "  [" + label + "]");
                found.Add(new Target
                {
                    Names = { label },
                    Touch = () =>
                    {
                        var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, view.Source, address);
                        view.SendNavigating(args);
                        if (!args.Cancel)
                            view.Source = address;
                    }
                });
            }
        }

        void WalkMap(Map map, List<string> lines, string indent, List<Target> found)
        {
            var camera = map.CameraPosition;
            if (camera != null)
                lines.Add(indent + $"(map at {camera.Target.Latitude:0.#####}, {camera.Target.Longitude:0.#####} zoom {camera.Zoom:0.#})");
            foreach (var pin in map.Pins.ToList())
            {
                var selected = map.SelectedPin == pin;
                lines.Add(indent + "- pin " + (selected ? "(selected) " : "") + pin.Label + (string.IsNullOrEmpty(pin.Address) ? "" : ", " + pin.Address));
                // A tap on a pin opens its info window; a tap on the open window is the info window click.
                found.Add(new Target
                {
                    Names = { pin.Label },
                    Touch = () =>
                    {
                        if (map.SelectedPin == pin)
                            map.SendInfoWindowClicked(pin);
                        else
                            map.SendPinClicked(pin);
                    }
                });
            }
        }

        static string LabelText(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        static string Name(Element element)
        {
            if (!string.IsNullOrEmpty(element.AutomationId))
                return element.AutomationId;
            return string.IsNullOrEmpty(element.StyleId) ? null : element.StyleId;
        }

        static List<string> Names(Element element, params string[] more)
        {
            var names = new List<string> { element.AutomationId, element.StyleId };
            names.AddRange(more);
            return names.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).ToList();
        }

        /// <summary>
        /// Short name of an image: "Back" for the resource "Resources.Image.Back.svg".
        /// </summary>
        static string SourceName(ImageSource source)
        {
            string path;
            switch (source)
            {
                case SvgImageSource svg: path = svg.Source; break;
                case FileImageSource file: path = file.File; break;
                case UriImageSource uri: path = uri.Uri?.ToString(); break;
                default: return null;
            }
            if (string.IsNullOrEmpty(path))
                return null;
            var parts = path.Split('.', '/');
            return parts.Length > 1 ? parts[parts.Length - 2] : path;
        }

        static string ImageIn(Element element)
        {
            if (element is Image image)
                return SourceName(image.Source);
            if (element is ImageButton button)
                return SourceName(button.Source);
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var name = ImageIn(child);
                if (name != null)
                    return name;
            }
            return null;
        }

        /// <summary>
        /// Touches what shows these words: an exact name first, then one that holds them.
        /// </summary>
        public bool Tap(string what)
        {
            what = what.Trim();
            var target = targets.FirstOrDefault(t => t.Names.Any(n => string.Equals(n, what, StringComparison.OrdinalIgnoreCase)))
                ?? targets.FirstOrDefault(t => t.Names.Any(n => n.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0));
            if (target == null)
                return false;
            target.Touch();
            return true;
        }

        /// <summary>
        /// Types into the entry of that name, id or placeholder on the page on top.
        /// </summary>
        public bool Type(string name, string text)
        {
            var stack = Stack();
            if (stack.Count == 0)
                return false;
            var input = Inputs(Visible(stack[stack.Count - 1])).FirstOrDefault(i =>
                string.Equals(Name(i), name, StringComparison.OrdinalIgnoreCase)
                || string.Equals((i as Entry)?.Placeholder ?? (i as Editor)?.Placeholder ?? (i as Picker)?.Title ?? (i as Syncfusion.XForms.ComboBox.SfComboBox)?.Watermark, name, StringComparison.OrdinalIgnoreCase));
            switch (input)
            {
                case Syncfusion.XForms.ComboBox.SfComboBox combo:
                    combo.IsDropDownOpen = true;
                    combo.Text = text;
                    return true;
                case Picker picker:
                    var index = picker.Items.IndexOf(text);
                    if (index < 0)
                        return false;
                    picker.SelectedIndex = index;
                    return true;
                case InputView entry:
                    // The whole text is set in one step and Completed is sent at once, whereas
                    // typing on a real device changes Text once per key and sends Completed only
                    // on the return key.
                    entry.Focus();
                    entry.Text = text;
                    (entry as Entry)?.SendCompleted();
                    return true;
                default:
                    return false;
            }
        }

        IEnumerable<View> Inputs(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is InputView || element is Picker || element is Syncfusion.XForms.ComboBox.SfComboBox)
                yield return (View)element;
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is ItemsView items)
                children = Items(items).Select(i => Realize(items, i));
            else if (element is ListView list)
                children = ((ITemplatedItemsView<Cell>)list).TemplatedItems.OfType<ViewCell>().Select(c => c.View);
            foreach (var child in children.ToList())
                foreach (var found in Inputs(child))
                    yield return found;
        }

        /// <summary>
        /// The hardware back button: the page on top may handle it; a modal page that doesn't is
        /// closed; on the first page the app would go to the background.
        /// </summary>
        public string Back()
        {
            var stack = Stack();
            if (stack.Count == 0)
                return "(no page)";
            var top = stack[stack.Count - 1];
            if (top.SendBackButtonPressed())
                return null;
            if (stack.Count > 1)
            {
                App.MainPage.Navigation.PopModalAsync();
                return null;
            }
            return "(back on the first page: the app would go to the background)";
        }
    }
}
