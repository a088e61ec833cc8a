/*
 * A minimal API reply that carries a type string and a single message.
 */
using System;
namespace AlnoTo.Model
{
    public class GenericResponseApi
    {
        public GenericResponseApi() { }

        public string Type { get; set; }
        public string Message { get; set; }
    }
}
