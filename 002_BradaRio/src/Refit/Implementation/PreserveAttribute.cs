namespace BradaRioRefitInternalGenerated
{
    /// <summary>
    /// Marks the checked-in Refit client for linkers that keep members by this attribute's name.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class PreserveAttribute : System.Attribute
    {
    }
}
