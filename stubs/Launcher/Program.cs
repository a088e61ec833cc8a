// Stand-in for Android starting the app: creates MainActivity and calls its OnCreate, then writes
// the page on top whenever it changes until stdin closes (alerts are written by the platform).
// Usage: dotnet run --project stubs/Launcher [API base address, default http://localhost:5080/]
// Each line on stdin is a touch on the page on top, by the x:Name of a view:
//   type NAME TEXT   fills an entry      tap NAME   taps a button or a view      show   writes the labels
using System;
using System.Linq;
using System.Threading;
using AlnoTo.Droid;
using AlnoTo.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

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
    var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    try
    {
        Android.OS.Looper.MainLooper.Run(() => Touch(words));
    }
    catch (Exception ex)
    {
        Console.WriteLine($"[error] {ex.Message}");
    }
}
Thread.Sleep(200);

static void Touch(string[] words)
{
    var page = TopPage();
    var element = words.Length > 1 ? page.FindByName<Element>(words[1]) : null;
    switch (words[0])
    {
        case "type":
            ((InputView)element).Text = words.Length > 2 ? words[2] : "";
            break;
        case "tap" when element is Button button:
            ((IButtonController)button).SendClicked();
            break;
        case "tap":
            var view = (View)element;
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            break;
        case "show":
            foreach (var label in Labels(page))
                Console.WriteLine($"  {label.Text}");
            break;
        default:
            Console.WriteLine("[error] type NAME TEXT | tap NAME | show");
            break;
    }
}

/// <summary>The page the user sees: the last popup, else the page on top.</summary>
static Page TopPage() => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Forms.TopPage(Application.Current);

static System.Collections.Generic.IEnumerable<Label> Labels(Element element)
    => (element is Label label ? new[] { label } : Enumerable.Empty<Label>())
        .Concat(((IElementController)element).LogicalChildren.SelectMany(Labels));
