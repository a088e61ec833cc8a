/*
 * Modal page that builds one set of input fields per requested student, then closes itself when
 * the user confirms or cancels a cubicle booking.
 */
using System;
using AlnoTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoTo.Pages
{
    public partial class BookSpaceAddStudentsPage : ContentPage
    {
        readonly DialogServices dialogServices;
        public BookSpaceAddStudentsPage(int stepperValue)
        {
            InitializeComponent();

            dialogServices = new DialogServices();

            // A count of zero still gets a single ID field. A negative count gets no fields, since
            // neither this branch nor the loop runs.
            if (stepperValue == 0)
            {
                StackLayoutContainer.Children.Add(new Entry() { Placeholder = "ID", PlaceholderColor = Color.FromHex("#616265") });
            }

            // Each pass adds three children: an ID entry, a name entry and a one-unit-high red
            // separator. A count of 2 therefore yields six children.
            for (int i = 0; i <  stepperValue; i++)
            {
                
                StackLayoutContainer.Children.Add(new Entry() { Placeholder = "ID", PlaceholderColor = Color.FromHex("#616265")});
                StackLayoutContainer.Children.Add(new Entry() { Placeholder = "Nombre", PlaceholderColor = Color.FromHex("#616265")});

                StackLayoutContainer.Children.Add(new BoxView 
                                                     { BackgroundColor = Color.Red, 
                                                       HeightRequest = 1, 
                                                       HorizontalOptions = LayoutOptions.FillAndExpand });
            }

        }

        async void Button_OnClicked(object sender, EventArgs e)
        {
            // The confirmation message is awaited before closing. The modal is popped first, then
            // the underlying stack is returned to its root page.
            await dialogServices.ShowMessage("Mensaje", "Cubiculo reservado correctamente.");
            await Application.Current.MainPage.Navigation.PopModalAsync();
            await Application.Current.MainPage.Navigation.PopToRootAsync();


        }

        async void Button_OnClickedCancel(object sender, EventArgs e)
        {
            // Cancel only closes the modal and leaves the stack beneath it unchanged.
            await Application.Current.MainPage.Navigation.PopModalAsync();


        }
    }
}
