namespace AlnoTo.Services
{
    /// <summary>
    /// Test data holder the pensum view models create; they use none of its members.
    /// </summary>
    public class DataTestApi
    {
    }
}
