using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lornetec.PDF.Compare.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ChangeType
    {
        Inserted,
        Deleted,
        Changed
    }

    /// <summary>
    /// One entry of changes.json: a run of words deleted from the older PDF (Older set), inserted
    /// into the newer one (Newer set) or replaced (both set).
    /// </summary>
    public class Change
    {
        public int Id { get; set; }

        public ChangeType Type { get; set; }

        public string OlderText { get; set; }

        public string NewerText { get; set; }

        public PdfBox Older { get; set; }

        public PdfBox Newer { get; set; }

        /// <summary>
        /// Reads a changes.json file back.
        /// </summary>
        public static List<Change> ReadFile(string changesFilePath)
        {
            return JsonConvert.DeserializeObject<List<Change>>(File.ReadAllText(changesFilePath));
        }
    }

    /// <summary>
    /// A box on a page (1-based), in PDF points from the page's bottom-left corner.
    /// </summary>
    public class PdfBox
    {
        public int Page { get; set; }

        public double Left { get; set; }

        public double Bottom { get; set; }

        public double Right { get; set; }

        public double Top { get; set; }
    }

    /// <summary>
    /// One entry of scrollMap.json: positions of the two PDFs that show the same text.
    /// </summary>
    public class ScrollMapEntry
    {
        public int OlderPage { get; set; }

        public double OlderTop { get; set; }

        public int NewerPage { get; set; }

        public double NewerTop { get; set; }
    }
}
