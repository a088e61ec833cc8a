/*
 * Data holder for one schedule entry: subject, classroom, course code, teacher, a single Hora
 * string and a section, all as strings.
 */
namespace AlnoTo.Model
{
    public class SchedulesModel
    {
        public string SubjectName { get; set; }

        public string ClassRoom { get; set; }

        public string Course_REQ_CDE { get; set; }

        public string TeacherName { get; set; }

        public string Hora { get; set; }

        public string Seccion { get; set; }
    }
}
