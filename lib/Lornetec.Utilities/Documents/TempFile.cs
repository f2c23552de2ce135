namespace Lornetec.Utilities.Documents
{
    /// <summary>
    /// A file the application made in its temp folder.
    /// </summary>
    public class TempFile
    {
        public TempFile(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
