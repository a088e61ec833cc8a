/*
 * A reply that carries a type string and an array of messages rather than a single message.
 */
using System;
namespace AlnoTo.Model
{
    public class ProfileEditResponseModel
    {
        public string Type { get; set; }
        public string[] Message { get; set; }
    }
}
