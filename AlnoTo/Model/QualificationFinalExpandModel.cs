/*
 * Extra values for one graded subject. The two revision fields are nullable, so null means no
 * value is present, which differs from 0 or false.
 */
namespace AlnoTo.Model
{
    public class QualificationFinalExpandModel
    {
        public string Points { get; set; }
        public string Credits { get; set; }
        public string Qualification { get; set; }
        public string Cod_Subj { get; set; }
        public double? RevisionRemainingTime { get; set; }
        public bool? IsRevisionEnable { get; set; }
    }
}
