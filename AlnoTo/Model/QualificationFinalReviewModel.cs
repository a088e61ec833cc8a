/*
 * Summarizes one grade revision request for display. Its status is carried as a separate Status
 * object made of three strings.
 */
namespace AlnoTo.Model
{
    public class QualificationFinalReviewModel
    {
        public QualificationFinalReviewModel() { }
        public string RevisionId { get; set; }
        public string CourseCode { get; set; }
        public string CourseDescription { get; set; }
        public string ProfesorName { get; set; }
        public string ProfesorEmail { get; set; }
        public string Grade { get; set; }
        /// <summary>
        /// Status stays null until it is set, so check it before reading IdEstado, Descripcion or
        /// Mensaje.
        /// </summary>
        public Status Status { get; set; }
    }

    public class Status
    {
        public string IdEstado { get; set; }
        public string Descripcion { get; set; }
        public string Mensaje { get; set; }
    }
}
