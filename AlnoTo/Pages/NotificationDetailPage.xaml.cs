/*
 * Code-behind that only loads this page's XAML layout and bindings.
 */
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class NotificationDetailPage : ContentPage
    {
        public NotificationDetailPage()
        {
            InitializeComponent();
        }
    }
}
