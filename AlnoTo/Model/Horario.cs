/*
 * Plain data holder with one string per weekday, Lunes through Sabado; there is no Sunday field.
 */
namespace AlnoTo.Model
{
    public class Horario
    {
        public string Lunes { get; set; }

        public string Martes { get; set; }

        public string Miercoles { get; set; }

        public string Jueves { get; set; }

        public string Viernes { get; set; }

        public string Sabado { get; set; }
    }
}
