// Stand-in for the Android renderers (Xamarin.Forms, compiled into FormsHost) and handlers (MAUI, compiled into
// MauiHost), whose controls have the same names and members: instead of drawing the current page, it writes it as text
// (title, labels, entries, switches, pickers) and numbers every tappable thing (buttons, toolbar items, list items, tap
// gestures, tabs, menu), keeping for each number what a tap on the phone would do; on MAUI a popup over the page is
// shown in place of the page.
using ConsoleHost;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;

#if FORMSHOST
namespace FormsHost
#else
namespace MauiHost
#endif
{
    internal sealed class PageText : TextPage
    {
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        private readonly List<(string Text, Action<string> Tap)> _bar = new List<(string, Action<string>)>();

        /// <summary>The pages shown, from the top page (the main page or the top modal page) to the innermost current page.</summary>
        public List<Page> Shown { get; } = new List<Page>();

#if FORMSHOST
        public static PageText Of(Application app)
        {
            var text = new PageText();
            var page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
#else
        /// <param name="popups">Views shown over the page; the last one is on top.</param>
        public static PageText Of(Window window, IReadOnlyList<View> popups)
        {
            var text = new PageText();
            var page = window.Navigation.ModalStack.LastOrDefault() ?? window.Page;
            if (popups.Count > 0)
            {
                text.Behind(page);
                text.Line("=== (popup) ===");
                text.Walk(popups[popups.Count - 1], false);
                return text;
            }
#endif
            if (page == null)
                text.Line("(no page)");
            else
                text.Page(page, new List<ToolbarItem>());
            return text;
        }

        private void Page(Page page, List<ToolbarItem> toolbar)
        {
            this.Shown.Add(page);
            toolbar.AddRange(page.ToolbarItems);
            switch (page)
            {
                case FlyoutPage flyout when flyout.IsPresented && flyout.Flyout != null:
                    this.Behind(flyout.Detail);
                    this._bar.Add(("close menu", _ => flyout.IsPresented = false));
                    this.Page(flyout.Flyout, toolbar);
                    return;
                case FlyoutPage flyout when flyout.Detail != null:
                    this.Behind(flyout.Flyout);
                    if (flyout.Flyout != null)
                        this._bar.Add(("menu", _ => flyout.IsPresented = true));
                    this.Page(flyout.Detail, toolbar);
                    return;
                case NavigationPage navigation when navigation.CurrentPage != null:
                    this.Page(navigation.CurrentPage, toolbar);
                    return;
                case MultiPage<Page> tabs when tabs.CurrentPage != null:
                    foreach (var child in tabs.Children.Where(c => c != tabs.CurrentPage))
                        this._bar.Add(("tab: " + TitleOf(child), _ => tabs.CurrentPage = child));
                    this.Page(tabs.CurrentPage, toolbar);
                    return;
            }
            this.Line($"=== {TitleOf(page)} ===");
            foreach (var (text, tap) in this._bar)
                this.Tap(text, tap);
            foreach (var item in toolbar)
                this.Tap("toolbar: " + (item.Text ?? SourceText(item.IconImageSource)) + Off(item.IsEnabled), _ =>
                {
                    if (item.IsEnabled)
                        ((IMenuItemController)item).Activate();
                });
            if (page.IsBusy)
                this.Line("(busy)");
            this.Children(page, false);
        }

        /// <summary>The side of a flyout page not on the screen is shown too, as on the phone: it counts among the pages shown.</summary>
        private void Behind(Page page)
        {
            if (page == null)
                return;
            var behind = new PageText();
            behind.Page(page, new List<ToolbarItem>());
            this.Shown.AddRange(behind.Shown);
        }

        /// <summary>An image by its file (or address); one drawn from a stream has no name to show.</summary>
        private static string SourceText(ImageSource source) => source is StreamImageSource ? "image" : source?.ToString();

        private static string TitleOf(Page page) => string.IsNullOrEmpty(page.Title) ? "(" + page.GetType().Name + ")" : page.Title;

        private void Children(Element element, bool quiet, bool nested = false)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                this.Walk(child, quiet, nested);
        }

        /// <param name="quiet">Inside a tappable item whose text already shows the labels.</param>
        /// <param name="nested">Inside a list row: its labels stay quiet, but the tap gestures in it are tappable on their own.</param>
        private void Walk(Element element, bool quiet, bool nested = false)
        {
            if (element is VisualElement visual && (!visual.IsVisible || InZeroRow(visual)))
                return;
            if (element is View round && IsRoundSlider(round.GetType()))
            {
                this.RoundSlider(round);
                return;
            }
            if (element is View view && (!quiet || nested) && TapOf(view) is Action tapped)
            {
                this.Tap("tap: " + TextOf(view), _ => tapped());
                quiet = true;
                nested = false;
            }
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!quiet && !string.IsNullOrEmpty(text))
                        this.Line(text);
                    return;
                case Button button:
                    this.Tap("button: " + (button.Text ?? SourceText(button.ImageSource)) + Off(button.IsEnabled), _ =>
                    {
                        if (!button.IsEnabled)
                            return;
                        var controller = (IButtonController)button;
                        controller.SendPressed();
                        controller.SendReleased();
                        controller.SendClicked();
                    });
                    return;
#if MAUIHOST
                case ImageButton image:
                    this.Tap("button: " + SourceText(image.Source) + Off(image.IsEnabled), _ =>
                    {
                        if (!image.IsEnabled)
                            return;
                        var controller = (IButtonController)image;
                        controller.SendPressed();
                        controller.SendReleased();
                        controller.SendClicked();
                    });
                    return;
#endif
                case Entry entry:
                    this.Typed($"entry \"{entry.Placeholder}\": {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}", entry.IsEnabled, entry.Placeholder, value =>
                    {
                        entry.Text = value;
                        ((IEntryController)entry).SendCompleted();
                    });
                    return;
                case Editor editor:
                    this.Typed($"editor \"{editor.Placeholder}\": {editor.Text}", editor.IsEnabled, editor.Placeholder, value => editor.Text = value);
                    return;
                case SearchBar search:
                    this.Typed($"search \"{search.Placeholder}\": {search.Text}", search.IsEnabled, search.Placeholder, value =>
                    {
                        search.Text = value;
                        ((ISearchBarController)search).OnSearchButtonPressed();
                    });
                    return;
                case Switch toggle:
                    this.Tap($"switch: {(toggle.IsToggled ? "on" : "off")}{Off(toggle.IsEnabled)}", _ =>
                    {
                        if (toggle.IsEnabled)
                            toggle.IsToggled = !toggle.IsToggled;
                    });
                    return;
                case CheckBox check:
                    this.Tap($"checkbox: {(check.IsChecked ? "on" : "off")}{Off(check.IsEnabled)}", _ =>
                    {
                        if (check.IsEnabled)
                            check.IsChecked = !check.IsChecked;
                    });
                    return;
                case Picker picker:
                    this.Picker(picker);
                    return;
                case DatePicker date:
                    this.Typed($"date \"{date.Format}\": {date.Date:yyyy-MM-dd}", date.IsEnabled, "a date, yyyy-MM-dd",
                        value => { if (DateTime.TryParse(value, CultureInfo.InvariantCulture, out var typed)) date.Date = typed; });
                    return;
                case TimePicker time:
                    this.Typed($"time: {time.Time:hh\\:mm}", time.IsEnabled, "a time, hh:mm", value => { if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var typed)) time.Time = typed; });
                    return;
                case Slider slider:
                    this.Typed($"slider: {slider.Value} ({slider.Minimum} to {slider.Maximum})", slider.IsEnabled, "a number",
                        value => { if (double.TryParse(value, CultureInfo.InvariantCulture, out var typed)) slider.Value = typed; });
                    return;
                case Stepper stepper:
                    this.Typed($"stepper: {stepper.Value} ({stepper.Minimum} to {stepper.Maximum})", stepper.IsEnabled, "a number",
                        value => { if (double.TryParse(value, CultureInfo.InvariantCulture, out var typed)) stepper.Value = typed; });
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        this.Line("(busy)");
                    return;
                case ListView list:
                    this.List(list);
                    return;
                case TableView table:
                    this.Table(table);
                    return;
                case ItemsView items:
                    this.Items(items);
                    return;
                case WebView web:
                    // the page the app hands in as HTML, as its text; a web address as it is
                    if (web.Source is HtmlWebViewSource html && html.Html != null)
                        foreach (var line in HtmlText(html.Html))
                            this.Line(line);
                    else if (web.Source is UrlWebViewSource url)
                        this.Line("(web page: " + url.Url + ")");
                    return;
            }
#if MAUIHOST
            if (element is View custom && custom.GetType().Assembly != typeof(View).Assembly && custom.GetType().GetProperty("Current") is PropertyInfo current && current.CanWrite)
            {
                // A number control that its handler draws (a wheel, a bar): `N value` sets its value within its bounds.
                var type = Nullable.GetUnderlyingType(current.PropertyType) ?? current.PropertyType;
                object Bound(string name) => custom.GetType().GetProperty(name)?.GetValue(custom);
                this.Typed($"value: {current.GetValue(custom)} ({Bound("Min")} to {Bound("Max")})", custom.IsEnabled, "a number", value =>
                {
                    // a text that is no number of its type (or none) is refused as a value past the bounds is: the value stays
                    IComparable number;
                    try { number = (IComparable)Convert.ChangeType(value, type, CultureInfo.InvariantCulture); }
                    catch (Exception e) when (e is FormatException || e is OverflowException) { return; }
                    if (number.CompareTo(Bound("Min") ?? number) >= 0 && number.CompareTo(Bound("Max") ?? number) <= 0)
                        current.SetValue(custom, number);
                });
                return;
            }
#endif
            this.Children(element, quiet, nested);
        }

        private void Picker(Picker picker)
        {
            var items = picker.Items.ToList();
            this.Tap($"picker \"{picker.Title}\": {(picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : string.Empty)} ({string.Join(" | ", items)}){Off(picker.IsEnabled)}", value =>
            {
                if (!picker.IsEnabled)
                    return;
                if (value != null)
                    picker.SelectedIndex = Pick(items, value);
                else
                    Screen.Show(new Dialog(picker.Title, null, items.Append("Cancel").ToList(), items.Count, false, (index, _) =>
                    {
                        if (index >= 0 && index < items.Count)
                            picker.SelectedIndex = index;
                    }));
            });
        }

        /// <summary>
        /// A round slider (the app's RoundSliderBase), which its renderer draws and touches through MR.Gestures: where it
        /// dims, its value as the slider shows it, which `N value` sets in that form within its bounds as a drag does; its
        /// centre button, whose tap runs the command its Up gesture there runs.
        /// </summary>
        private void RoundSlider(View slider)
        {
            object Get(string name) => slider.GetType().GetProperty(name).GetValue(slider);
            if ((bool)Get("HasDimming"))
                this.Typed($"slider: {LabelText(slider.FindByName<Label>("LevelStatusBallText"))} ({Get("MinValue")} to {Get("MaxValue")})", slider.IsEnabled, "a value",
                    text =>
                    {
                        var number = Regex.Match(text, @"^\s*\d+");
                        if (number.Success && int.TryParse(number.Value, out var value) && value >= (int)Get("MinValue") && value <= (int)Get("MaxValue"))
                            slider.GetType().GetProperty("Value").SetValue(slider, value);
                    });
            this.Tap("button: " + TextOf(slider.FindByName<Element>("CentralButton")) + Off(slider.IsEnabled), _ =>
            {
                if (slider.IsEnabled)
                    (Get("ButtonClickedCommand") as ICommand)?.Execute(null);
            });
        }

        private static bool IsRoundSlider(Type type) => type != null && (type.Name == "RoundSliderBase" || IsRoundSlider(type.BaseType));

        private void List(ListView list)
        {
            if (list.HeaderElement != null)
                this.Walk(list.HeaderElement, false);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    this.Line("-- " + group.Name + " --");
                    for (var i = 0; i < group.Count; i++)
                    {
                        var (groupIndex, index, cell) = (g, i, group[i]);
                        this.Cell(cell, () => list.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < cells.Count; i++)
                {
                    var (index, cell) = (i, cells[i]);
                    this.Cell(cell, () => list.NotifyRowTapped(index, cell));
                }
            }
            if (list.FooterElement != null)
                this.Walk(list.FooterElement, false);
        }

        private void Table(TableView table)
        {
            var model = ((ITableViewController)table).Model;
            for (var s = 0; s < model.GetSectionCount(); s++)
            {
                if (!string.IsNullOrEmpty(model.GetSectionTitle(s)))
                    this.Line("-- " + model.GetSectionTitle(s) + " --");
                for (var r = 0; r < model.GetRowCount(s); r++)
                {
                    var (section, row) = (s, r);
                    this.Cell(model.GetCell(s, r), () => model.RowSelected(section, row));
                }
            }
        }

        /// <summary>A list or table row: tapping it does what <paramref name="tapped"/> does; switch and entry cells toggle and take a text.</summary>
        private void Cell(Cell cell, Action tapped)
        {
            switch (cell)
            {
                case SwitchCell toggle:
                    this.Tap($"{toggle.Text}: {(toggle.On ? "on" : "off")}{Off(cell.IsEnabled)}", _ =>
                    {
                        if (cell.IsEnabled)
                            toggle.On = !toggle.On;
                    });
                    return;
                case EntryCell entry:
                    this.Typed($"{entry.Label}: {entry.Text}", cell.IsEnabled, entry.Placeholder, value =>
                    {
                        entry.Text = value;
                        entry.SendCompleted();
                    });
                    return;
                case TextCell text:
                    this.Tap("item: " + Join(text.Text, text.Detail) + Off(cell.IsEnabled), _ =>
                    {
                        if (cell.IsEnabled)
                            tapped();
                    });
                    return;
                case ViewCell view when view.View != null:
                    if (!view.View.IsVisible)
                        return;
                    // A tap gesture over the whole row (on the cell's view or the one view it holds) gets the row's
                    // tap too; the buttons and gestures inside the row and the cell's menu items are tappable on their own.
                    var row = view.View;
                    while (TapOf(row) == null && ((IElementController)row).LogicalChildren.Count == 1 && ((IElementController)row).LogicalChildren[0] is View inner && inner.IsVisible)
                        row = inner;
                    var whole = TapOf(row);
                    this.Tap("item: " + TextOf(view.View) + Off(cell.IsEnabled), _ =>
                    {
                        if (!cell.IsEnabled)
                            return;
                        tapped();
                        whole?.Invoke();
                    });
                    foreach (var menu in cell.ContextActions.ToList())
                        this.Tap("menu: " + menu.Text + Off(menu.IsEnabled), _ =>
                        {
                            if (menu.IsEnabled)
                                ((IMenuItemController)menu).Activate();
                        });
                    if (whole == null)
                        this.Walk(view.View, true, true);
                    else
                        this.Children(row, true, true);
                    return;
            }
        }

        /// <summary>A CollectionView or CarouselView: each item made from its template, tappable where the view selects.</summary>
        private void Items(ItemsView items)
        {
            var structured = items as StructuredItemsView;
            if (structured?.Header is View header)
                this.Walk(header, false);
            var list = Flatten(items).ToList();
            if (list.Count == 0)
            {
                if (items.EmptyView is View empty)
                    this.Walk(empty, false);
                else if (items.EmptyView != null)
                    this.Line(items.EmptyView.ToString());
            }
            var views = ItemViews.GetOrCreateValue(items);
            foreach (var key in views.Keys.Where(k => !list.Contains(k)).ToList())
                views.Remove(key);
            var selectable = items as SelectableItemsView;
            foreach (var item in list)
            {
                if (item == null)
                    continue;
                if (!views.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    items.AddLogicalChild(view);
                    views[item] = view;
                }
                if (selectable == null || selectable.SelectionMode == SelectionMode.None)
                {
                    this.Walk(view, false);
                    continue;
                }
                var selected = selectable.SelectionMode == SelectionMode.Single ? Equals(selectable.SelectedItem, item) : selectable.SelectedItems.Contains(item);
                this.Tap("item: " + TextOf(view) + (selected ? " (selected)" : string.Empty), _ =>
                {
                    if (selectable.SelectionMode == SelectionMode.Single)
                        selectable.SelectedItem = item;
                    else if (!selectable.SelectedItems.Remove(item))
                        selectable.SelectedItems.Add(item);
                });
                this.Walk(view, true);
            }
            if (structured?.Footer is View footer)
                this.Walk(footer, false);
        }

        private static IEnumerable<object> Flatten(ItemsView items)
        {
            var grouped = (items as GroupableItemsView)?.IsGrouped == true;
            foreach (var item in items.ItemsSource ?? Array.Empty<object>())
            {
                if (grouped && item is IEnumerable group && !(item is string))
                {
                    foreach (var inner in group)
                        yield return inner;
                }
                else
                    yield return item;
            }
        }

        /// <summary>What tapping the view does: its tap gestures, or the command of a custom control that its renderer makes tappable (MR.Gestures' TappingCommand, a Command); else null.</summary>
        private static Action TapOf(View view)
        {
            var gestures = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (gestures.Count > 0)
                return () =>
                {
                    if (view.IsEnabled)
#if FORMSHOST
                        gestures.ForEach(g => g.SendTapped(view));
#else
                        gestures.ForEach(g => Internals.Call(g, "SendTapped", view, null));
#endif
                };
            // a control that holds its own slider (a wheel drawn as one) runs its Command with the slider's value, not on a tap
            if (view is Button || view.GetType().Assembly == typeof(View).Assembly || HoldsSlider(view))
                return null;
            var property = view.GetType().GetProperty("TappingCommand") ?? view.GetType().GetProperty("TappedCommand") ?? view.GetType().GetProperty("Command");
            if (property?.GetValue(view) is ICommand command)
            {
                var parameter = view.GetType().GetProperty(property.Name + "Parameter")?.GetValue(view);
                return () =>
                {
                    if (view.IsEnabled && command.CanExecute(parameter))
                        command.Execute(parameter);
                };
            }
            return null;
        }

        private static bool HoldsSlider(Element element) =>
            ((IElementController)element).LogicalChildren.Any(child => child is Slider || HoldsSlider(child));

        /// <summary>A view in a grid row of height 0: the phone shows nothing of it.</summary>
        private static bool InZeroRow(VisualElement visual)
        {
            if (!(visual.Parent is Grid grid) || Grid.GetRowSpan(visual) != 1 || Grid.GetRow(visual) >= grid.RowDefinitions.Count)
                return false;
            var height = grid.RowDefinitions[Grid.GetRow(visual)].Height;
            return height.IsAbsolute && height.Value == 0;
        }

        /// <summary>The text lines of an HTML page, as the web view shows them (tags, scripts and styles left out).</summary>
        private static IEnumerable<string> HtmlText(string html)
        {
            var text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"<(script|style)\b.*?</\1\s*>|<!--.*?-->", string.Empty, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/?p|/?div|/?h[1-6]|/?li|/?tr|/?table|/?ul|/?ol)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
            return text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0);
        }

        private static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        /// <summary>The texts of the visible labels in a view, joined.</summary>
        private static string TextOf(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement visual && (!visual.IsVisible || InZeroRow(visual)))
                    return;
                if (e is Label label)
                    texts.Add(LabelText(label));
                else if (e is Button button)
                    texts.Add(button.Text);
                else if (e is Image image)
                    texts.Add(image.Source?.IsEmpty == false ? SourceText(image.Source) : null);
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Collect(child);
            }
            Collect(element);
            var text = Join(texts.ToArray());
            return text.Length > 0 ? text : "(" + element.GetType().Name + ")";
        }
    }
}
