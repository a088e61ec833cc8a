/*
 * Code-behind that only loads the page's XAML layout and bindings.
 */
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class EditProfilePage : ContentPage
    {
        public EditProfilePage()
        {
            InitializeComponent();
        }
    }
}
