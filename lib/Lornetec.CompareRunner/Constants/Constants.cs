namespace Lornetec.CompareRunner.Constants
{
    public static class Constants
    {
        /// <summary>The side name of the older document; the newer one is "right".</summary>
        public const string LEFT_SIDE = "left";

        public const string PDF_FILE_FILTER = "PDF files (*.pdf)|*.pdf";
    }
}
