/*
 * Plain data holder pairing a code with its description, both as strings.
 */
namespace AlnoTo.Model
{
    public class Elementosrevision
    {
        public string Codigo { get; set; }

        public string Descripcion { get; set; }
    }
}
