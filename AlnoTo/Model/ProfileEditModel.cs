/*
 * Three editable profile values, name, phone and email, all kept as strings.
 */
namespace AlnoTo.Model
{
    public class ProfileEditModel
    {
        public string StudentName { get; set; }
        public string StudentPhone { get; set; }
        public string StudentEmail { get; set; }
    }
}
