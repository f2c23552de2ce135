namespace Lornetec.Utilities.Documents
{
    /// <summary>
    /// A document chosen for comparison; two documents are equal when their paths are.
    /// Its icon comes from DocumentExtensions.LargeIcon.
    /// </summary>
    public interface IDocument
    {
        string FileName { get; }

        string FileLocation { get; }
    }
}
