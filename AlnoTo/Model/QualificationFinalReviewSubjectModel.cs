/*
 * Describes one revision case in full. It holds ids, an Asignatura with course and revision data,
 * arrays of Preguntasencuesta and Elementosrevision, comments and two grades. Nearly every value
 * is a string, dates included. FechaLimiteRevision in Asignatura is the only DateTime, which is
 * why System is imported.
 */
using System;
namespace AlnoTo.Model
{
    public class QualificationFinalReviewSubjectModel
    {
        public QualificationFinalReviewSubjectModel() { }
        public string RevisionId { get; set; }
        public string EstudianteId { get; set; }
        public Asignatura Asignatura { get; set; }
        public string Estado { get; set; }
        public string ElementoRevisionId { get; set; }
        /// <summary>
        /// Both array properties stay null until they are assigned, so iterate over them only after
        /// a null check.
        /// </summary>
        public Preguntasencuesta[] PreguntasEncuesta { get; set; }
        public Elementosrevision[] ElementosRevision { get; set; }
        public string ComentarioEstudiante { get; set; }
        public string ComentarioAcedemcio { get; set; }
        /// <summary>
        /// Both grades are strings, so comparing them numerically requires parsing.
        /// </summary>
        public string NotaObtenida { get; set; }
        public string NotaAsignada { get; set; }
        /// <summary>
        /// This date is kept as a string, unlike Asignatura.FechaLimiteRevision.
        /// </summary>
        public string FechaCita { get; set; }
        public string LugarDisponible { get; set; }
    }

    /// <summary>
    /// The course record used inside a revision. Most of its fields are strings, including credits,
    /// grade and most dates.
    /// </summary>
    public class Asignatura
    {
        public string IdRevison { get; set; }
        public string Codigo { get; set; }
        public string CodigoCompleto { get; set; }
        public string NombreCompleto { get; set; }
        public string Nombre { get; set; }
        public string Seccion { get; set; }
        public string Creditos { get; set; }
        public string Calificacion { get; set; }
        public string Estatus { get; set; }
        public string New { get; set; }
        public string Fecha { get; set; }
        public string FechaRetiro { get; set; }
        public string Tipo { get; set; }
        public string Cupo { get; set; }
        public string Condicion { get; set; }
        public Horario Horario { get; set; }
        public string EstatusSeleccion { get; set; }
        public string EstatusTransaccion { get; set; }
        /// <summary>
        /// The only DateTime in this file. When it is never set, it holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime FechaLimiteRevision { get; set; }
        public string FechaPublicacion { get; set; }
        public string FechaAgendada { get; set; }
        public string EstadoRevision { get; set; }
        public string IdEstadoRevision { get; set; }
        public string Trimestre { get; set; }
        public string NombreProfesor { get; set; }
        public string ProfesorId { get; set; }
        /// <summary>
        /// A percentage kept as text, so any arithmetic on it needs parsing first.
        /// </summary>
        public string PorcentajeRevisionAbierta { get; set; }
        public string FechaRevisionSolicitada { get; set; }
        public string FechaEstatus { get; set; }
        public string Ano { get; set; }
        public string CodigoTrimestre { get; set; }
        public string Area { get; set; }
        public string CodigoArea { get; set; }
        public string Tanda { get; set; }
        /// <summary>
        /// Uses the same upper-case name as QualificationFinalModel.CRS_CDE.
        /// </summary>
        public string CRS_CDE { get; set; }
    }
}
