/*
 * Data holder with upper-case property names; most values are strings, while CREDIT_HRS is a
 * double, CREDIT_HRS_TAKEN a nullable double and TRM_PENSUM_INT an int.
 */
namespace AlnoTo.Model
{
    public class RecordModel
    {
        public string ID_SEQ { get; set; }
        public string ID_NUM { get; set; }
        public string DIV_CDE { get; set; }
        public string ADV_TREE_REQ_CDE { get; set; }
        public double CREDIT_HRS { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays null instead of reading as 0 the way CREDIT_HRS does.
        /// </summary>
        public double? CREDIT_HRS_TAKEN { get; set; }
        public string CRS_TOTAL { get; set; }
        public string HRS_TOTAL { get; set; }
        public string ADV_REQ_CODE { get; set; }
        public string CRS_TITTLE { get; set; }
        public string HRS_NEEDED { get; set; }
        public string PREREQ { get; set; }
        public string COREQ { get; set; }
        public string GRADE_CDE { get; set; }
        public string PREV_GRADE_CDE { get; set; }
        public string TRM_PENSUM { get; set; }
        public int TRM_PENSUM_INT { get; set; }

       
    }
}
