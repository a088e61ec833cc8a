/*
 * One home-screen tile made of an image path, its title and the name of the page to open.
 */
namespace AlnoTo.Model
{
    public class HomeModel
    {
        public HomeModel() { }


        public string PathImage { get; set; }
        public string TitleImage { get; set; }
        public string PageToNavigate { get; set; }
    }
}
