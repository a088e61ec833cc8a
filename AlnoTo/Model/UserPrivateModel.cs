/*
 * Data holder for a user's private contact details: id number, address code, address line and
 * mobile phone.
 */
namespace AlnoTo.Model
{
    public class UserPrivateModel
    {
        public string IdNum { get; set; }
        public string AddressCode { get; set; }
        public string AddressLine { get; set; }
        public string MobilePhone { get; set; }
    }
}
