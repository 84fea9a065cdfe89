// The device's display: what the app shows (its activity's views, Forms pages on them), the open
// dialogs, notifications and toasts, written as plain text. What can be touched gets a number.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Views;
using Android.Widget;
using AndroidHost.Device;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;
using OxyPlot;
using OxyPlot.Series;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using Element = Xamarin.Forms.Element;
using FButton = Xamarin.Forms.Button;
using FImageButton = Xamarin.Forms.ImageButton;
using FListView = Xamarin.Forms.ListView;
using FSwitch = Xamarin.Forms.Switch;
using Page = Xamarin.Forms.Page;
using View = Xamarin.Forms.View;

namespace AndroidHost
{
    /// <summary>Something on the screen the user can touch: Tap for tap and pick, Type for type, LongPress, Pull.</summary>
    public class Touchable
    {
        public string Name;
        public Action Tap;
        public Action<string> Type;
        public Action LongPress;
        public Action Pull;
    }

    public class Screen
    {
        readonly StringBuilder _text = new StringBuilder();
        int _depth;
        List<string> _row;
        bool _blocked;

        public List<Touchable> Touchables { get; } = new List<Touchable>();

        public string Text => _text.ToString();

        /// <summary>Reads the screen; call on the UI thread.</summary>
        public static Screen Read()
        {
            var screen = new Screen();
            var dialogs = DeviceScreen.Dialogs;
            screen._blocked = dialogs.Count > 0;
            var activity = ActivityThread.Current;
            if (activity == null)
            {
                screen.Line("(home screen)");
            }
            else
            {
                screen.Activity(activity);
            }
            for (int i = 0; i < dialogs.Count; i++)
            {
                screen._blocked = i < dialogs.Count - 1;
                screen.Dialog(dialogs[i]);
            }
            screen._blocked = false;
            foreach (var n in DeviceScreen.Notifications)
            {
                screen.Line($"Notification {screen.Touch($"{n.Title}: {n.Text}", () => n.Tapped(null))} ({n.Channel})"
                    + string.Concat(n.Actions.Select(a => " " + screen.Touch(a, () => n.Tapped(a)))));
            }
            return screen;
        }

        void Line(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            if (_row != null)
            {
                _row.Add(text);
            }
            else
            {
                _text.Append(' ', 2 * _depth).AppendLine(text);
            }
        }

        string Touch(string name, Action tap, Action<string> type = null, Action longPress = null, Action pull = null)
        {
            if (_blocked)
            {
                return name;
            }
            Touchables.Add(new Touchable { Name = name, Tap = tap, Type = type, LongPress = longPress, Pull = pull });
            return $"[{Touchables.Count}] {name}";
        }

        /// <summary>Writes what fill writes on one line, its parts joined (a list row); touchable as a whole
        /// when given a tap or long press, numbered before the touchables inside it.</summary>
        void Row(Action fill, Action tap = null, Action longPress = null)
        {
            var outer = _row;
            var parts = _row = new List<string>();
            bool whole = !_blocked && (tap != null || longPress != null);
            if (whole)
            {
                Touchables.Add(null);
            }
            int slot = Touchables.Count;
            fill();
            _row = outer;
            string text = string.Join(" | ", parts);
            if (whole)
            {
                text = text.Length > 0 ? text : "(tap)";
                Touchables[slot - 1] = new Touchable { Name = text, Tap = tap, LongPress = longPress };
                text = $"[{slot}] {text}";
            }
            Line(text);
        }

        void Nested(Action action)
        {
            _depth++;
            action();
            _depth--;
        }

        void Dialog(DeviceDialog dialog)
        {
            Line("+-- " + (dialog.Title ?? "Dialog"));
            Nested(() =>
            {
                Line(dialog.Message);
                foreach (var field in dialog.Fields)
                {
                    dialog.Values.TryGetValue(field, out var value);
                    Line(Touch(field, null, text => dialog.Values[field] = text) + ": " + value);
                }
                if (dialog.View is AView view)
                {
                    Native(view);
                }
                Line(string.Join("  ", dialog.Buttons.Select(b => Touch(b, () => DeviceScreen.Answer(dialog, b)))));
            });
        }

        // Native views.

        void Activity(Android.App.Activity activity)
        {
            var root = activity.Window.DecorView;
            if (root.ChildCount == 1 && FormsPage(root.GetChildAt(0)) is Page page)
            {
                Forms(page);
                return;
            }
            var up = activity is AppCompatActivity compat && compat.SupportActionBar.DisplayHomeAsUp ? Touch("<- Up", ActivityThread.Up) + " " : "";
            Line($"== {up}{activity.Title} ==");
            var menu = ActivityThread.OptionsMenu();
            var items = Enumerable.Range(0, menu?.Size() ?? 0).Select(menu.GetItem).ToList();
            if (items.Count > 0)
            {
                Line("Menu: " + string.Join("  ", items.Select(i => i.IsEnabled ? Touch(i.ToString(), () => ActivityThread.SelectMenuItem(i)) : i.ToString())));
            }
            Native(root);
        }

        /// <summary>The Forms page a native view shows (the platform's page host has a Page property).</summary>
        internal static Page FormsPage(AView view) => view.GetType().GetProperty("Page")?.GetValue(view) as Page;

        static bool Has(AView view, string eventName) =>
            typeof(AView).GetField(eventName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(view) != null;

        void Native(AView view)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            if (FormsPage(view) is Page page)
            {
                Forms(page);
                return;
            }
            Action longPress = Has(view, "LongClick") ? () => view.PerformLongClick() : null;
            Action click = view.Enabled && Has(view, "Click") ? () => view.PerformClick() : null;
            switch (view)
            {
                case EditText edit:
                    Line(Touch(edit.Hint ?? "text", () => edit.RequestFocus(), text => { edit.RequestFocus(); edit.Text = text; }, longPress) + ": " + edit.Text);
                    return;
                case CompoundButton check:
                    Line(Touch((check.Checked ? "[x] " : "[ ] ") + check.Text, view.Enabled ? () => check.PerformClick() : null, null, longPress));
                    return;
                case Android.Widget.Button button:
                    Line(click != null ? Touch($"({button.Text})", click, null, longPress) : $"({button.Text})");
                    return;
                case TextView text:
                    Line(click != null || longPress != null ? Touch(text.Text, click, null, longPress) : text.Text);
                    return;
                case ImageView image:
                    if (click != null || longPress != null)
                    {
                        Line(Touch(image.ContentDescription ?? Name(image.Id) ?? "image", click, null, longPress));
                    }
                    return;
                case SeekBar seek:
                    Line(Touch(Name(seek.Id) ?? "seek bar", null, text => seek.Drag(int.Parse(text))) + $": {seek.Progress} of {seek.Max}");
                    return;
                case Spinner spinner:
                    Line(Touch("v " + TextOf(spinner.GetChildAt(spinner.SelectedItemPosition)), () => Choose(spinner)));
                    return;
                case TabLayout tabs:
                    Line("Tabs: " + string.Join("  ", Enumerable.Range(0, tabs.TabCount).Select(i => tabs.GetTabAt(i))
                        .Select(t => Touch(t.Position == tabs.SelectedTabPosition ? $"*{t.Text}*" : t.Text, t.Select))));
                    return;
                case AdapterView list:
                    for (int i = 0; i < list.ChildCount; i++)
                    {
                        var item = list.GetChildAt(i);
                        int position = i;
                        Row(() => Native(item), () => list.PerformItemClick(item, position, position));
                    }
                    return;
                case RecyclerView recycler:
                    for (int i = 0; i < recycler.ChildCount; i++)
                    {
                        var item = recycler.GetChildAt(i);
                        Row(() => Native(item));
                    }
                    return;
                case AView block when !(block is ViewGroup) && Argb(block.Background) is int argb && argb >> 24 != 0:
                    // A coloured block (a Find My Cow signal ring).
                    Line($"#{argb:X8}");
                    return;
                case AView drawn when !(drawn is ViewGroup):
                    // A view that draws itself: what it drew, shape by shape.
                    var canvas = new Android.Graphics.Canvas();
                    drawn.Draw(canvas);
                    canvas.Drawn.ForEach(Line);
                    return;
                case ViewGroup group:
                    if (click != null || longPress != null)
                    {
                        Row(() => Children(group), click, longPress);
                    }
                    else
                    {
                        Children(group);
                    }
                    return;
            }
        }

        static int? Argb(Android.Graphics.Drawables.Drawable drawable) => drawable switch
        {
            Android.Graphics.Drawables.GradientDrawable gradient => gradient.Color,
            Android.Graphics.Drawables.ColorDrawable color => color.Color,
            _ => null,
        };

        void Children(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                Native(group.GetChildAt(i));
            }
        }

        /// <summary>What the view shows, on one line.</summary>
        static string TextOf(AView view)
        {
            var screen = new Screen { _blocked = true, _row = new List<string>() };
            if (view != null)
            {
                screen.Native(view);
            }
            return string.Join(" | ", screen._row);
        }

        static void Choose(Spinner spinner)
        {
            var dialog = new DeviceDialog();
            for (int i = 0; i < spinner.ChildCount; i++)
            {
                dialog.Buttons.Add(TextOf(spinner.GetChildAt(i)));
            }
            dialog.Answered = b => { if (b != null) spinner.SetSelection(dialog.Buttons.IndexOf(b)); };
            DeviceScreen.Show(dialog);
        }

        /// <summary>The name of the app's resource id (e.g. an image view's id), if it has one.</summary>
        static string Name(int id) =>
            ActivityThread.AppAssembly?.GetTypes().Where(t => t.Name == "Id" && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields()).FirstOrDefault(f => f.GetValue(null) is int value && value == id)?.Name;

        // Forms pages.

        /// <summary>The pages shown, from the root to the one whose content is on the screen.</summary>
        internal static List<Page> Chain(Page root)
        {
            var chain = new List<Page>();
            for (var page = root; page != null; )
            {
                chain.Add(page);
                page = page switch
                {
                    FlyoutPage flyout => flyout.IsPresented ? flyout.Flyout : flyout.Detail,
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabbed => tabbed.CurrentPage,
                    CarouselPage carousel => carousel.CurrentPage,
                    _ => null,
                };
            }
            return chain;
        }

        void Forms(Page root)
        {
            var chain = Chain(root);
            var leaf = chain.Last();
            var titled = chain.LastOrDefault(p => p.Parent is NavigationPage) ?? leaf;
            Line(string.IsNullOrEmpty(titled.Title) ? null : $"== {titled.Title} ==");
            var tools = chain.SelectMany(p => p.ToolbarItems).ToList();
            if (tools.Count > 0)
            {
                Line("Toolbar: " + string.Join("  ", tools.Select(t => (t.Order == ToolbarItemOrder.Secondary ? "... " : "")
                    + (t.IsEnabled ? Touch(t.Text, ((IMenuItemController)t).Activate) : t.Text))));
            }
            foreach (var page in chain)
            {
                if (page is TabbedPage tabbed)
                {
                    Tabs(tabbed);
                }
                else if (page is CarouselPage carousel)
                {
                    Tabs(carousel);
                }
            }
            if (leaf is ContentPage content)
            {
                Element(content.ControlTemplate == null ? content.Content : ((IElementController)content).LogicalChildren.FirstOrDefault());
            }
        }

        void Tabs<T>(MultiPage<T> pages)
            where T : Page
        {
            Line("Tabs: " + string.Join("  ", pages.Children.Select(c => Touch(c == pages.CurrentPage ? $"*{c.Title}*" : c.Title, () => pages.CurrentPage = c))));
        }

        void Element(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var view = element as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            var touch = view == null ? null : TouchEffect.GetCommand(view);
            Action tap = taps.Count > 0 || touch != null
                ? () =>
                {
                    taps.ForEach(t => t.SendTapped(view));
                    TouchEffect.Tap(view);
                }
                : (Action)null;
            if (tap != null && !(element is FButton || element is FImageButton || element is InputView))
            {
                Row(() => Content(element), tap);
                return;
            }
            Content(element);
        }

        void Content(Element element)
        {
            string disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    Line(label.FormattedText?.ToString() ?? label.Text);
                    return;
                case FButton button:
                    string text = button.TextTransform switch
                    {
                        TextTransform.None => button.Text,
                        TextTransform.Lowercase => button.Text?.ToLowerInvariant(),
                        _ => button.Text?.ToUpperInvariant(),
                    };
                    Line(button.IsEnabled ? Touch($"({text})", ((IButtonController)button).SendClicked) : $"({text}){disabled}");
                    return;
                case FImageButton image:
                    Line(image.IsEnabled ? Touch($"({Image(image.Source)})", image.SendClicked) : $"({Image(image.Source)}){disabled}");
                    return;
                case Entry entry:
                    Line(Field(entry, entry.Placeholder, entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text, t => entry.Text = t));
                    return;
                case SearchBar search:
                    Line(Field(search, search.Placeholder ?? "search", search.Text, t =>
                    {
                        search.Text = t;
                        ((ISearchBarController)search).OnSearchButtonPressed();
                    }));
                    return;
                case FSwitch toggle:
                    Line(Switch(toggle, toggle.IsToggled ? "[on]" : "[off]", () => toggle.IsToggled = !toggle.IsToggled));
                    return;
                case Picker picker:
                    Line(Switch(picker, $"v {picker.Title}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}", () =>
                    {
                        var dialog = new DeviceDialog { Title = picker.Title };
                        dialog.Buttons.AddRange(picker.Items);
                        dialog.Answered = b => { if (b != null) picker.SelectedIndex = picker.Items.IndexOf(b); };
                        DeviceScreen.Show(dialog);
                    }));
                    return;
                case ActivityIndicator busy:
                    Line(busy.IsRunning ? "(busy...)" : null);
                    return;
                case Xamarin.Forms.Image image:
                    Line("Image " + Image(image.Source));
                    return;
                case RadioButton radio:
                    Line(Switch(radio, (radio.IsChecked ? "(o) " : "( ) ") + radio.Content, () => radio.IsChecked = true));
                    return;
                case WebView web:
                    Line("Web page: " + (web.Source is UrlWebViewSource url ? url.Url
                        : Regex.Replace(Regex.Replace((web.Source as HtmlWebViewSource)?.Html ?? "", "<[^>]*>", " "), @"\s+", " ").Trim()));
                    if (web.Source is UrlWebViewSource)
                    {
                        var page = Xamarin.Forms.Platform.Android.WebViewRenderer.Page(web);
                        Line(page == null ? "(loading...)" : Regex.Replace(Regex.Replace(Regex.Replace(page, "<form.*?</form>", " ", RegexOptions.Singleline), "<[^>]*>", " "), @"\s+", " ").Trim());
                        var form = Xamarin.Forms.Platform.Android.WebViewRenderer.Form(web);
                        foreach (var field in form?.Fields ?? new())
                        {
                            Line(Touch(field.Placeholder, null, t => field.Value = t) + ": " + field.Value);
                        }
                        Line(form == null ? null : Touch($"({form.Button})", form.Submit));
                    }
                    return;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        Line(section.Title);
                        foreach (var cell in section)
                        {
                            Row(() => Cell(cell), cell.IsEnabled && !(cell is SwitchCell || cell is EntryCell) ? () => ((ITableViewController)table).Model.RowSelected(cell) : (Action)null);
                        }
                    }
                    return;
                case FListView list:
                    List(list);
                    return;
            }
            if (element.GetType().GetProperty("Model")?.GetValue(element) is PlotModel plot)
            {
                Plot(plot);
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Element(child);
            }
        }

        string Field(InputView input, string placeholder, string text, Action<string> type) =>
            (input.IsEnabled && !input.IsReadOnly ? Touch(placeholder ?? "text", null, type) : placeholder) + ": " + text;

        string Switch(VisualElement element, string text, Action tap) => element.IsEnabled ? Touch(text, tap) : text + " (disabled)";

        static string Image(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            FontImageSource font => font.Glyph,
            _ => source?.GetType().Name ?? "",
        };

        void List(FListView list)
        {
            Element(list.HeaderElement);
            if (list.IsRefreshing)
            {
                Line("(refreshing...)");
            }
            Action pull = list.IsPullToRefreshEnabled && list.IsEnabled ? list.BeginRefresh : (Action)null;
            if (pull != null)
            {
                Line(Touch("(pull to refresh)", null, null, null, pull));
            }
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                var cell = items[i];
                Row(() => Cell(cell), () => list.NotifyRowTapped(index, cell));
            }
            Element(list.FooterElement);
        }

        void Cell(Cell cell)
        {
            switch (cell)
            {
                case TextCell text:
                    Line(text.Text);
                    Line(text.Detail);
                    break;
                case SwitchCell toggle:
                    Line(Touch(toggle.Text + (toggle.On ? " [on]" : " [off]"), () => toggle.On = !toggle.On));
                    break;
                case EntryCell entry:
                    Line(entry.Label + " " + Touch(entry.Placeholder ?? "text", null, t => entry.Text = t) + ": " + entry.Text);
                    break;
                case ViewCell view:
                    Element(view.View);
                    break;
            }
        }

        void Plot(PlotModel model)
        {
            Line($"Chart: {model.Title}");
            Nested(() =>
            {
                foreach (var axis in model.Axes)
                {
                    Line($"{axis.Position} axis: {axis.Title}" + (double.IsNaN(axis.ActualMinimum) ? "" : $" {axis.FormatValue(axis.ActualMinimum)} .. {axis.FormatValue(axis.ActualMaximum)}"));
                }
                foreach (var series in model.Series.Where(s => s.IsVisible))
                {
                    Line($"{series.GetType().Name} {series.Title}: {Points(series)} points");
                }
            });
        }

        static int Points(Series series) => series switch
        {
            ItemsSeries items when items.ItemsSource != null => items.ItemsSource.Cast<object>().Count(),
            DataPointSeries points => points.Points.Count,
            _ => (series.GetType().GetProperty("Items")?.GetValue(series) as ICollection)?.Count ?? 0,
        };
    }
}
