/*
 * Mirrors one final-grade record under upper-case field names. It combines subject data with term
 * and cumulative totals, a set of _ANT fields that parallel those totals, and revision and teacher
 * details. Most values are strings. CREDITOS and RevisionRemainingTime are nullable doubles, and
 * Revisada is a nullable bool.
 */
namespace AlnoTo.Model
{
    public class QualificationFinalModel
    {
        public string ID_NUM { get; set; }
        public string MATRICULA { get; set; }
        public string NOMBRE { get; set; }
        public string TRIMESTRE { get; set; }
        public string PROGRAMA { get; set; }
        public string COD_ASIGNATURA { get; set; }
        public string DESC_ASIGNATURA { get; set; }
        public string CALIFICACION { get; set; }
        public string CALIF_NUM { get; set; }
        /// <summary>
        /// This is one of the few typed values, and null here is distinct from zero credits.
        /// </summary>
        public double? CREDITOS { get; set; }
        public string PUNTOS_ASIG_TRIM { get; set; }
        public string CRED_APROB { get; set; }
        public string PUNTOS_APROB { get; set; }
        /// <summary>
        /// The index and total fields are strings, so any comparison or sum needs parsing first.
        /// </summary>
        public string INDICE_TRIM { get; set; }
        public string TOTAL_CRED { get; set; }
        public string TOTAL_PUNTOS { get; set; }
        public string INDICE_ACUM { get; set; }
        public string COND_ACAD { get; set; }
        public string TOTAL_CRED_ANT { get; set; }
        public string TOTAL_PUNTOS_ANT { get; set; }
        public string INDICE_ACUM_ANT { get; set; }
        public string COND_ACAD_ANT { get; set; }
        public string PROPEDEUTICO { get; set; }
        public string FORMATIVO { get; set; }
        public string PROFESIONAL { get; set; }
        public string DESC_OBSERVACION { get; set; }
        public string TOTAL_CICLO { get; set; }
        public string ADV_REQ_CDE { get; set; }
        public string SECCION { get; set; }
        /// <summary>
        /// The same nullable double also appears in QualificationFinalExpandModel, and there too
        /// null and 0 are different states.
        /// </summary>
        public double? RevisionRemainingTime { get; set; }
        public string CRS_CDE { get; set; }
        public string ProfesorId { get; set; }
        public string ProfesorEmail { get; set; }
        public string NOMBRE_PROFESOR { get; set; }
        /// <summary>
        /// Nullable, so a record without this value leaves Revisada undetermined rather than false.
        /// </summary>
        public bool? Revisada { get; set; }
    }
}
