/*
 * A page shown modally whose close button pops the top modal page of the main page's navigation.
 */
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class RetreatsDonePage : ContentPage
    {
        public RetreatsDonePage()
        {
            InitializeComponent();
        }

        async void ButtonClose_OnClicked(object sender, System.EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
