/*
 * Data holder for one subject record: name, classroom, Prerrq, COREQ, credits, and current and
 * previous qualification, all kept as strings.
 */
namespace AlnoTo.Model
{
    public class RecordDataModel
    {
        public string SubjectName { get; set; }

        public string ClassRoom { get; set; }

        public string Prerrq { get; set; }

        public string CreditsSubject { get; set; }

        public string Qualification { get; set; }

        public string BeforeQualification { get; set; }

        public string COREQ { get; set; }
    }
}
