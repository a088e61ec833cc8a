/*
 * Data holder for a security response: a type, a message and a token string.
 */
namespace AlnoTo.Model
{
    public class UserSecurityModel
    {
        public string Type { get; set; }

        public string Message { get; set; }

        public string Token { get; set; }
    }
}
