/*
 * Code-behind that only loads this page's XAML, where bindings are declared.
 */
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class ChagePasswordPage : ContentPage
    {
        public ChagePasswordPage()
        {
            InitializeComponent();
        }
    }
}
