/*
 * A popup that shows a hold's long description and its how-to-resolve text in two labels, set once
 * from the passed model. A tap pops the top popup off the main page's navigation.
 */
using AlnoTo.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoTo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoardPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public DashBoardPopupPage(DashBoardHoldsModel data)
        {
            InitializeComponent();
            Label1.Text = data.LongDescription;
            Label2.Text = data.HowToResolveText;
        }

        async void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopPopupAsync();
        }
    }
}
