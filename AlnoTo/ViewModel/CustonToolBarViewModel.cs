using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    /// <summary>
    /// What the CustonToolBar of the next page shows: its title, the title's colour and size.
    /// </summary>
    public class CustonToolBarViewModel : BaseViewModel
    {
        public CustonToolBarViewModel(string title, string colorHex, int fontSize)
        {
            Title = title;
            TitleColor = Color.FromHex(colorHex);
            FontSize = fontSize;
        }

        public string Title { get; }
        public Color TitleColor { get; }
        public int FontSize { get; }
    }
}
