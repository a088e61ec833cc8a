/*
 * Holds the three text fields that describe one dashboard hold and how to resolve it.
 */
namespace AlnoTo.Model
{
    public class DashBoardHoldsModel
    {
        public DashBoardHoldsModel() { }
        public string TitleDescription { get; set; }
        public string LongDescription { get; set; }
        public string HowToResolveText { get; set; }
    }
}
