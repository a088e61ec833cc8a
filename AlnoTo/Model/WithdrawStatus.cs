/*
 * Holds a single open flag as a public field rather than a property; it reads false until set.
 */
namespace AlnoTo.Model
{
    public class WithdrawStatus
    {
        public bool IsOpen;
    }
}
