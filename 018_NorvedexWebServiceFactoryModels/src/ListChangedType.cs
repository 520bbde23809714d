namespace Norvedex.WebServiceFactory.Models
{
    /// <summary>
    /// Values start at 0, so a tracking entry with no ChangedType set reads as Inserted.
    /// </summary>
    public enum ListChangedType
    {
        /// <summary>
        /// Added
        /// </summary>
        Inserted,
        /// <summary>
        /// changed
        /// </summary>
        Updated,
        /// <summary>
        /// removed
        /// </summary>
        Deleted
    }
}
