namespace Orchid.RevitFamily
{
    /// <summary>
    /// One link of a rename chain: a family type, the name it is sought by and the value it takes.
    /// </summary>
    internal class RenameLink<T1, T2, T3>
    {
        /// <summary>
        /// Each value is fixed here, since the properties have no setters, so a link never changes
        /// after creation.
        /// </summary>
        internal RenameLink(T1 type, T2 source, T3 val)
        {
            this.type = type;
            this.source = source;
            this.val = val;
        }

        internal T1 type { get; }

        internal T2 source { get; }

        internal T3 val { get; }
    }
}
