/*
 * A test view model that fills an observable list with eight placeholder menu entries when it is
 * constructed, all sharing one icon.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public class HomeTestViewModel
    {
        public HomeTestViewModel()
        {
            loandData();
        }

        public ObservableCollection<ModelTest> ItemsDatCollection { get; private set; }

        void loandData()
        {
            ItemsDatCollection = new ObservableCollection<ModelTest>();

            // With i running from 0 to 7, the titles go from Menu0 to Menu7.
            for (int i = 0; i < 8; i++)
            {
                ItemsDatCollection.Add(new ModelTest() { ImageSource = "icon.png", Title = "Menu"+i });
            }
        }

    }


    public class ModelTest
    {
        public string ImageSource { get; set; }
        public string Title { get; set; }
      
    }
}
