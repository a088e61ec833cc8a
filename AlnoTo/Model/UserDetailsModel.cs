/*
 * Data holders for a user profile read from JSON with Newtonsoft.Json: UserDetailsModel keeps
 * academic figures as strings, an image as bytes, an adviser and a Holds record. Holds stores up
 * to six holds in numbered property groups rather than a list, and AdviserModel carries name,
 * phone and email.
 */
using Newtonsoft.Json;

namespace AlnoTo.Model
{
    public class UserDetailsModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Program { get; set; }

        public string Condition { get; set; }

        public string ApprovedCourses { get; set; }

        public string TotalCourses { get; set; }

        public string LocalGPA { get; set; }

        public string GeneralGPA { get; set; }

        public string ElapsedTrimesters { get; set; }

        public string TotalTrimesters { get; set; }

        public string ApprovedCredits { get; set; }

        public string TotalCredits { get; set; }

        public string CurrentDegree { get; set; }

        /// <summary>
        /// Raw image bytes; Newtonsoft.Json reads a byte array from a base64 string in the JSON.
        /// </summary>
        public byte[] Image { get; set; }

        public string LastCondictionDate { get; set; }

        public string Active { get; set; }

        /// <summary>
        /// The JSON key is Consejero, so this attribute maps that key onto Adviser; without it
        /// Newtonsoft.Json would look for a key matching Adviser and leave this null.
        /// </summary>
        [JsonProperty("Consejero")]
        public AdviserModel Adviser { get; set; }

        public Holds Holds { get; set; }

    }

    /// <summary>
    /// Each of the six slots is a group of four properties sharing a numeric suffix (code,
    /// description, text and resolve); for example HoldCode3, HoldDesc3, HoldText3 and HoldResolve3
    /// describe the third hold. Adding a seventh slot means adding four more properties.
    /// </summary>
    public class Holds
    {
        public string IdNum { get; set; }

        public string HoldCode1 { get; set; }

        public string HoldDesc1 { get; set; }

        public string HoldText1 { get; set; }

        public string HoldResolve1 { get; set; }

        public string HoldCode2 { get; set; }

        public string HoldDesc2 { get; set; }

        public string HoldText2 { get; set; }

        public string HoldResolve2 { get; set; }

        public string HoldCode3 { get; set; }

        public string HoldDesc3 { get; set; }

        public string HoldText3 { get; set; }

        public string HoldResolve3 { get; set; }

        public string HoldCode4 { get; set; }

        public string HoldDesc4 { get; set; }

        public string HoldText4 { get; set; }

        public string HoldResolve4 { get; set; }

        public string HoldCode5 { get; set; }

        public string HoldDesc5 { get; set; }

        public string HoldText5 { get; set; }

        public string HoldResolve5 { get; set; }

        public string HoldCode6 { get; set; }

        public string HoldDesc6 { get; set; }

        public string HoldText6 { get; set; }

        public string HoldResolve6 { get; set; }
    }

    public class AdviserModel
    {
        public string Nombre { get; set; }

        public string Telefono { get; set; }

        public string Email { get; set; }
    }
}
