using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class ReportPage : ContentPage
    {
        public ReportPage()
        {
            // Only builds the layout. Its view model is set on MainViewModel before this page is
            // pushed.
            InitializeComponent();
        }
    }
}
