// Stand-in for Android starting the app: creates MainActivity and calls its OnCreate, then writes
// the page on top whenever it changes until stdin closes (alerts are written by the platform).
// Usage: dotnet run --project stubs/Launcher [API base address, default http://localhost:5080/]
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
    Page page = PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Forms.TopPage(Application.Current);
    var name = page?.GetType().Name;
    if (name != shown)
    {
        shown = name;
        Console.WriteLine($"[page] {name}");
    }
}, null, 0, 100);

while (Console.In.ReadLine() != null)
{
}
Thread.Sleep(200);
