/*
 * Plain data holder for a billing entry; every value, amounts included, is a string.
 */
namespace AlnoTo.Model
{
    public class BillingtModel
    {
        public string Amount { get; set; }

        public string NumCredids { get; set; }

        public string Description { get; set; }

        public string RealAmout { get; set; }
    }
}
