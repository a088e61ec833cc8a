/*
 * Data holder keeping qualification, credits and base qualification as strings, unlike the numeric
 * fields of QualificationMedioModel.
 */
namespace AlnoTo.Model.QualificationMedio
{
    public class QualificationMedioExpandModel
    {
        public string Qualification { get; set; }

        public string Credits { get; set; }

        public string BaseQualification { get; set; }
    }
}
