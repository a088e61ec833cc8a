/*
 * Builds one MainViewModel when the locator is constructed and exposes it through Main.
 */
using AlnoTo.ViewModel;

namespace AlnoTo.Infrastructure
{
    public class InstanceLocator
    {
        public MainViewModel Main { get; private set; }

        public InstanceLocator()
        {
            Main = new MainViewModel();
        }
    }
}
