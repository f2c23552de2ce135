using System;
using Lornetec.Utilities.Documents;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// One launched comparison: the older document on the left, the newer on the right.
    /// </summary>
    public class ComparisonLaunchContext
    {
        public ComparisonLaunchContext(CompareFile older, CompareFile newer)
        {
            Id = Guid.NewGuid().ToString("N");
            Left = older;
            Right = newer;
        }

        public string Id { get; }

        public CompareFile Left { get; }

        public CompareFile Right { get; }

        public string OlderComparisonFilePath => Left.TempPdfFile.FilePath;

        public string NewerComparisonFilePath => Right.TempPdfFile.FilePath;
    }
}
