using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class TermsConditionsAppPage : ContentPage
    {
        public TermsConditionsAppPage()
        {
            // Only builds the layout. This page has no other behaviour of its own.
            InitializeComponent();
        }
    }
}
