/*
 * A text-only dashboard entry made of a subtitle, a time string and a short message.
 */
namespace AlnoTo.Model
{
    public class DashBoardModelTest
    {
        public DashBoardModelTest() { }
        public string TitleSub { get; set; }
        public string Time { get; set; }
        public string ShortMessage { get; set; }
    }
}
