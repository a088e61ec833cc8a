/*
 * Generic result wrapper: a success flag, a message, and an untyped Result object that callers
 * must cast.
 */
namespace AlnoTo.Model
{
    public class Response
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }
}
