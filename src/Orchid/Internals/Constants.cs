namespace Orchid.Internals
{
    /// <summary>
    /// Constants shared by the nodes.
    /// </summary>
    internal static class Constants
    {
    }
}
