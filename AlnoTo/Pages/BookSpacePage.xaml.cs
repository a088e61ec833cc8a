/*
 * Code-behind that only loads the page's XAML markup and its bindings.
 */
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class BookSpacePage : ContentPage
    {
        public BookSpacePage()
        {
            InitializeComponent();
        }
    }
}
