/*
 * Data holder for a subject row with display state: two separate flags and a Xamarin.Forms Color
 * for the cell.
 */
using Xamarin.Forms;

namespace AlnoTo.Model
{
    public class RetreatsDataModel
    {
        public string SubjectName { get; set; }

        public string ClassRoom { get; set; }

        public string Course_CDE { get; set; }

        public string TeacherName { get; set; }

        public string CreditsSubject { get; set; }

        public bool IsRetreat { get; set; }

        public Color ColorRetreatsCell { get; set; }

        /// <summary>
        /// Set independently of IsRetreat; nothing here keeps the two flags opposite, so code that
        /// sets one must also set the other.
        /// </summary>
        public bool IsNotIRetreat { get; set; }

        public string Calification { get; set; }

        public string ADV_REQ_CDE { get; set; }
    }
}
