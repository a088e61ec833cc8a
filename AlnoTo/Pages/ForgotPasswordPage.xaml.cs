/*
 * Code-behind that only loads this page's XAML; content is declared there.
 */
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
        }
    }
}
