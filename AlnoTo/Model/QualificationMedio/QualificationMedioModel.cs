/*
 * Data holder for one course row: identifying strings for student, term, course and teacher, with
 * grade, credit and component values kept as doubles.
 */
namespace AlnoTo.Model.QualificationMedio
{
    public class QualificationMedioModel
    {
        public string IdNum { get; set; }

        public string Trimestre { get; set; }

        public string CurseCode { get; set; }

        public string AsignaturaDescripcion { get; set; }

        /// <summary>
        /// Calificacion and the other double fields read as 0 until set.
        /// </summary>
        public double Calificacion { get; set; }

        public double Credito { get; set; }

        public string Profesor { get; set; }

        public string EmailProfesor { get; set; }

        public double CalificacionBase { get; set; }

        public double Teorias { get; set; }

        public double Laboratorios { get; set; }
    }
}
