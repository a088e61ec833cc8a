/*
 * Data holder for a question entry: string id, text, parent-question id and comment settings, plus
 * the two boolean flags Respuesta and Seleccionado.
 */
namespace AlnoTo.Model
{
    public class Preguntasencuesta
    {
        public string Id { get; set; }

        public string Descripcion { get; set; }

        public string PreguntaPadreId { get; set; }

        public string TieneComentario { get; set; }

        public string Comentario { get; set; }

        public string ComentarioSufijo { get; set; }

        public bool Respuesta { get; set; }

        public bool Seleccionado { get; set; }
    }
}
