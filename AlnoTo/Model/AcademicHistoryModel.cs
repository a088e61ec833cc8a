/*
 * Mirrors one academic history record under upper-case field names. Most values are strings, so
 * numbers arrive as text. PUNTOS is a double, and INDICE_ACUMULADO and INDICE_GENERAL are floats.
 */
namespace AlnoTo.Model
{
    public class AcademicHistoryModel
    {
        public AcademicHistoryModel() { }
        public string PROGRAMA { get; set; }
        public string ID_NUM { get; set; }
        public string MATRICULA { get; set; }
        public string ADV_TREE_TR_CDE { get; set; }
        /// <summary>
        /// The Ñ is part of the identifier, so any mapping by property name must use the same
        /// spelling, as with AÑO below.
        /// </summary>
        public string AÑO_PENSUM { get; set; }
        public string COD_PROGRAMA { get; set; }
        public string FULLNAME { get; set; }
        public string AÑO { get; set; }
        public string TERMINO { get; set; }
        public string TRIMESTE { get; set; }
        public string ASIGNATURA { get; set; }
        public string ASIGNATURA_PENSUM { get; set; }
        public string DIVISION { get; set; }
        public string CALIFICACION { get; set; }
        public string CREDITOS { get; set; }
        /// <summary>
        /// This is a double rather than a string, so it can be used in arithmetic without parsing,
        /// unlike TOTAL_PUNTOS.
        /// </summary>
        public double PUNTOS { get; set; }
        public string DESCRIPCION { get; set; }
        public string TOTAL_CREDITOS { get; set; }
        public string TOTAL_PUNTOS { get; set; }
        /// <summary>
        /// This is a float, as is INDICE_GENERAL, while the related totals stay strings. A float
        /// keeps only about seven significant digits.
        /// </summary>
        public float INDICE_ACUMULADO { get; set; }
        public string COND_ACADEMICA_T { get; set; }
        public float INDICE_GENERAL { get; set; }
        public string DESC_OBSERVACION { get; set; }
        public string TIPO_CALIFICACION { get; set; }
        public string CRED_APROBADOS { get; set; }
        public string CRED_PROGRAMA { get; set; }
        public string CRED_CONV { get; set; }
        public string ASIG_APROBADAS { get; set; }
        public string ESTATUS { get; set; }
        public string ADV_REQ_CDE { get; set; }
        public string SECCION { get; set; }
    }
}
