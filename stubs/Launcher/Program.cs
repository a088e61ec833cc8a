// Stand-in for Android starting the app and for the device's touch screen: creates MainActivity and
// calls its OnCreate, writes the page on top whenever it changes, and takes each line on stdin as a
// touch on the page on top (alerts are written by the platform), until stdin closes.
// Usage: dotnet run --project stubs/Launcher [API base address, default http://localhost:5080/]
// A view is named as `show` writes it: by its x:Name; an unnamed view that takes touches by the
// x:Name of the view around it and a number; a list's row by the list's x:Name and the row number.
//   show                 writes what the page shows      back              Android's back button
//   type VIEW TEXT       fills an entry or editor        tap VIEW          taps a view, a row or a button
//   tap LIST ROW BUTTON  taps the button in a row        flip VIEW         flips a switch, or the one in a row
//   choose VIEW ITEM     chooses a picker's item or a segment                set VIEW NUMBER   sets a stepper
//   swipe VIEW left|right|up|down
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using AlnoTo.Droid;
using AlnoTo.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using MotionEvent = Android.Views.MotionEvent;
using MotionEventActions = Android.Views.MotionEventActions;
using Segments = SegmentedControl.FormsPlugin.Abstractions.SegmentedControl;

if (args.Length > 0)
    ApiServices.UrlBase = args[0];

new MainActivity().PerformCreate(null);

string shown = null;
using var timer = new Timer(_ =>
{
    var name = TopPage()?.GetType().Name;
    if (name != shown)
    {
        shown = name;
        Console.WriteLine($"[page] {name}");
    }
}, null, 0, 100);

string line;
while ((line = Console.In.ReadLine()) != null)
{
    var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    try
    {
        Android.OS.Looper.MainLooper.Run(() => Touch(words[0], words.Length > 1 ? words[1].Trim() : ""));
    }
    catch (Exception ex)
    {
        Console.WriteLine($"[error] {ex.Message}");
    }
}
Thread.Sleep(200);

static void Touch(string verb, string rest)
{
    if (verb == "back")
    {
        Back();
        return;
    }
    var page = TopPage();
    var screen = Screen(page);
    if (verb == "show")
    {
        foreach (var shownView in screen.Where(v => v.Line != null))
            Console.WriteLine($"  {shownView.Line}");
        return;
    }
    if (!new[] { "type", "tap", "flip", "choose", "set", "swipe" }.Contains(verb))
    {
        Console.WriteLine("[error] show | back | type VIEW TEXT | tap VIEW | flip VIEW | choose VIEW ITEM | set VIEW NUMBER | swipe VIEW left|right|up|down");
        return;
    }
    // the longest address that the words start with names the view; the words after it are the value
    var target = screen.Where(v => v.Address != null && (rest == v.Address || rest.StartsWith(v.Address + " ")))
        .OrderByDescending(v => v.Address.Length).FirstOrDefault()
        ?? throw new InvalidOperationException($"no view \"{rest}\" on {page.GetType().Name}; `show` names them");
    var value = rest.Substring(target.Address.Length).Trim();
    // a disabled view takes no touch, as on the device
    var touched = verb == "flip" ? Visible(target.View).OfType<Switch>().First() : target.View;
    if (touched is VisualElement { IsEnabled: false })
        throw new InvalidOperationException($"{target.Address} is disabled");
    switch (verb)
    {
        case "type":
            ((InputView)target.View).Text = value;
            break;
        case "tap" when target.Tap != null:
            target.Tap();
            break;
        case "tap":
            Tap(target.View);
            break;
        case "flip":
            var toggle = (Switch)touched;
            toggle.IsToggled = !toggle.IsToggled;
            break;
        case "choose" when target.View is Picker picker:
            picker.SelectedIndex = picker.Items.IndexOf(value) is var item && item >= 0 ? item : throw new ArgumentException($"no item \"{value}\"");
            break;
        case "choose":
            var segments = (Segments)target.View;
            segments.SelectedSegment = segments.Children.Select(o => o.Text).ToList().IndexOf(value) is var segment && segment >= 0 ? segment : throw new ArgumentException($"no segment \"{value}\"");
            break;
        case "set":
            ((Stepper)target.View).Value = double.Parse(value, CultureInfo.InvariantCulture);
            break;
        case "swipe":
            Swipe((View)target.View, value);
            break;
    }
}

/// <summary>The page the user sees: the last popup, else the page on top.</summary>
static Page TopPage() => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Forms.TopPage(Application.Current);

/// <summary>
/// What the page shows, in order, each with the address a touch names it by: the title view, then
/// the content. Hidden views and what is in them are left out.
/// </summary>
static List<Shown> Screen(Page page)
{
    var screen = new List<Shown>();
    var names = new Dictionary<Element, string>();
    var counts = new Dictionary<string, int>();

    void Visit(Element element, string around)
    {
        if (element is VisualElement { IsVisible: false })
            return;
        // a XAML class keeps each x:Name of its file in a generated field
        foreach (var field in element.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (field.IsDefined(typeof(System.CodeDom.Compiler.GeneratedCodeAttribute)) && field.GetValue(element) is Element named)
                names.TryAdd(named, field.Name);
        var line = Describe(element);
        var touchable = line != null && element is not Label { GestureRecognizers.Count: 0 };
        var address = names.TryGetValue(element, out var name) ? name
            : touchable ? $"{around} {counts[around] = counts.GetValueOrDefault(around) + 1}" : null;
        if (line != null || address != null)
            screen.Add(new Shown(address, element, line == null ? null : address == null ? $"- {line}" : $"{address}: {line}"));
        if (element is ListView list)
            Rows(list, address, screen);
        else
            foreach (var child in ((IElementController)element).LogicalChildren)
                Visit(child, name ?? around);
    }

    if (NavigationPage.GetTitleView(page) is View title)
        Visit(title, page.GetType().Name);
    Visit(page, page.GetType().Name);
    return screen;
}

/// <summary>How a view shows on screen, or null for one that shows nothing of its own.</summary>
static string Describe(Element element)
{
    var disabled = element is VisualElement { IsEnabled: false } ? " disabled" : "";
    switch (element)
    {
        case Label label:
            return string.IsNullOrEmpty(label.Text) ? null : $"\"{label.Text}\"";
        case Button button:
            return $"button \"{button.Text}\"{disabled}";
        case InputView input:
            var text = input is Entry { IsPassword: true } ? new string('•', input.Text?.Length ?? 0) : input.Text;
            var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
            return $"{(input is Editor ? "editor" : "entry")} \"{text}\" ({placeholder}){disabled}";
        case Switch toggle:
            return $"switch {(toggle.IsToggled ? "on" : "off")}{disabled}";
        case Picker picker:
            return $"picker ({picker.Title}) " + string.Join(" | ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? $"[{item}]" : item));
        case Stepper stepper:
            return $"stepper {stepper.Value.ToString(CultureInfo.InvariantCulture)} ({stepper.Minimum}-{stepper.Maximum})";
        case Segments segments:
            return "segments " + string.Join(" | ", segments.Children.Select((o, i) => i == segments.SelectedSegment ? $"[{o.Text}]" : o.Text));
        case ListView list:
            return list.GestureRecognizers.Any(g => g is PanGestureRecognizer) ? "list, swipe" : list.IsPullToRefreshEnabled ? "list, swipe down to refresh" : "list";
        case View view when view.GestureRecognizers.Any(g => g is PanGestureRecognizer) || view is Layout && Platform.GetRenderer(view) != null:
            return "swipe";
        case View view when view.GestureRecognizers.Count > 0:
            return "tap";
        default:
            return null;
    }
}

/// <summary>
/// The list's rows, numbered from 1: group headers and their items in order. A header runs its tap
/// gesture, an item raises the list's ItemTapped, and each button in a row is named by its text.
/// </summary>
static void Rows(ListView list, string address, List<Shown> screen)
{
    var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
    var number = 0;

    void Row(Cell cell, bool header, Action tap)
    {
        var row = $"{address} {++number}";
        var view = (cell as ViewCell)?.View;
        var visible = Visible(view).ToList();
        var shown = cell is TextCell textCell ? new[] { $"\"{textCell.Text}\"" }
            : visible.Select(v => v is Button button ? $"[{button.Text}]" : Describe(v)).Where(s => s != null && s != "tap");
        screen.Add(new Shown(row, view, $"{row}: {(header ? "header " : "")}{string.Join(" ", shown)}", header ? () => Tap(view) : tap));
        foreach (var button in visible.OfType<Button>())
            screen.Add(new Shown($"{row} {button.Text}", button, null));
    }

    if (list.IsGroupingEnabled)
        for (int g = 0; g < items.Count; g++)
        {
            var group = items.GetGroup(g);
            Row(group.HeaderContent, true, null);
            for (int i = 0; i < group.Count; i++)
            {
                var (groupIndex, index, cell) = (g, i, group[i]);
                Row(cell, false, () => list.NotifyRowTapped(groupIndex, index, cell));
            }
        }
    else
        for (int i = 0; i < items.Count; i++)
        {
            var (index, cell) = (i, items[i]);
            Row(cell, false, () => list.NotifyRowTapped(index, cell));
        }
}

/// <summary>A touch lands on the view and goes to the nearest view under it that takes taps.</summary>
static void Tap(Element element)
{
    if (element is Button button)
    {
        ((IButtonController)button).SendClicked();
        return;
    }
    for (var current = element; current != null; current = current.Parent)
        if (current is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } gesture)
        {
            gesture.SendTapped(view);
            return;
        }
    throw new InvalidOperationException("nothing there takes a tap");
}

/// <summary>
/// A finger moves 150 units across the view: through its renderer's touch events where it has one,
/// else through its pan gesture; down on a list that refreshes pulls it.
/// </summary>
static void Swipe(View view, string direction)
{
    var (dx, dy) = direction switch
    {
        "left" => (-150, 0),
        "right" => (150, 0),
        "up" => (0, -150),
        "down" => (0, 150),
        _ => throw new ArgumentException("swipe left, right, up or down"),
    };
    if (view is Layout && Platform.GetRenderer(view) is Android.Views.View renderer)
    {
        renderer.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 180, 300, 0));
        renderer.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, 180 + dx, 300 + dy, 0));
    }
    else if (view.GestureRecognizers.OfType<PanGestureRecognizer>().FirstOrDefault() is { } pan)
    {
        pan.SendPanStarted(view, 1);
        pan.SendPan(view, dx, dy, 1);
        pan.SendPanCompleted(view, 1);
    }
    else if (direction == "down" && view is ListView { IsPullToRefreshEnabled: true } list)
        ((IListViewController)list).SendRefreshing();
    else
        throw new InvalidOperationException("nothing there takes a swipe");
}

/// <summary>
/// Android's back button: the popup on top gets it first and closes unless its OnBackButtonPressed
/// keeps it; else the modal page or the navigation page gets it, and a modal page left unhandled closes.
/// </summary>
static void Back()
{
    if (PopupNavigation.Instance.PopupStack.LastOrDefault() is { } popup)
    {
        if (!popup.SendBackButtonPressed())
            _ = PopupNavigation.Instance.PopAsync();
        return;
    }
    var main = Application.Current.MainPage;
    var modal = main.Navigation.ModalStack.LastOrDefault();
    if ((modal ?? main).SendBackButtonPressed())
        return;
    if (modal != null)
        _ = main.Navigation.PopModalAsync();
    else
        Console.WriteLine("[back] nothing to go back to: Android leaves the app");
}

static IEnumerable<Element> Visible(Element element)
    => element is VisualElement { IsVisible: false } || element == null ? Enumerable.Empty<Element>()
        : new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Visible));

/// <summary>A view on screen: the address a touch names it by, the line `show` writes, and a row's tap.</summary>
record Shown(string Address, Element View, string Line, Action Tap = null);
