/*
 * Takes PDF content as a raw byte array to print.
 */
namespace Lornetec.CompareTool.ComparisonDisplay
{
    public interface IPrintPdfService
    {
        void Print(byte[] pdfData);
    }
}
