/*
 * Holds one row of academic history as display text, with every field, points and credits
 * included, kept as a string.
 */
namespace AlnoTo.Model
{
    public class AcademicHistoryDataModel
    {
        public AcademicHistoryDataModel() { }

        public string SubjectName { get; set; }
        public string ClassRoom { get; set; }
        public string Qualification { get; set; }
        public string PointsSubject { get; set; }
        public string CreditsSubject { get; set; }
        public string Observation { get; set; }
    }
}
