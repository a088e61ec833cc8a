/*
 * Code-behind that only loads the page's XAML, where its bindings are.
 */
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
