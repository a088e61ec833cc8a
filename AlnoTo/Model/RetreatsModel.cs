/*
 * Data holder with upper-case property names, all strings: student, year and term codes, section,
 * course and teacher details, credits and grade, one schedule string per weekday from LUNES to
 * SABADO, classroom, and LAB and TEO values. It has the same properties as SubjectsModel except
 * ProfesorEmail.
 */
namespace AlnoTo.Model
{
    public class RetreatsModel
    {
        public string ID_NUM { get; set; }

        public string YR_CDE { get; set; }

        public string TRM_CDE { get; set; }

        public string YR_TRM_DESC { get; set; }

        public string ADV_REQ_CDE { get; set; }

        public string SECCION { get; set; }

        public string MATRICULA { get; set; }

        public string NOMBRE { get; set; }

        public string NOMBRE_PROFESOR { get; set; }

        public string PROGRAMA { get; set; }

        public string COURSE_CDE { get; set; }

        public string TIPO_SECCION { get; set; }

        public string CRS_TITLE { get; set; }

        /// <summary>
        /// CREDITOS and CALIFICACION are strings, so any arithmetic on them needs parsing first.
        /// </summary>
        public string CREDITOS { get; set; }

        public string CALIFICACION { get; set; }

        public string LUNES { get; set; }

        public string MARTES { get; set; }

        public string MIERCOLES { get; set; }

        public string JUEVES { get; set; }

        public string VIERNES { get; set; }

        public string SABADO { get; set; }

        public string AULA { get; set; }

        public string CodigoMateria { get; set; }

        public string EVALUACION { get; set; }

        public string LAB { get; set; }

        public string TEO { get; set; }

        public string ProfesorId { get; set; }
    }
}
