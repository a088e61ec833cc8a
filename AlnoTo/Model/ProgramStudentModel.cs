/*
 * Links a student id number to a program code and that program's description.
 */
namespace AlnoTo.Model
{
    public class ProgramStudentModel
    {
        public ProgramStudentModel() { }
        public string IdNum { get; set; }
        public string ProgramCode { get; set; }
        public string ProgramDesc { get; set; }

    }
}
