/*
 * Code-behind that only loads this page's XAML; layout and bindings live there.
 */
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class BillingPage : ContentPage
    {
        public BillingPage()
        {
            InitializeComponent();
        }
    }
}
