/*
 * Data holder with credits, section and classroom, all kept as strings.
 */
namespace AlnoTo.Model
{
    public class SubjectTestModel
    {
        public string Credits { get; set; }

        public string Section { get; set; }

        public string Classroom { get; set; }
    }
}
