using System;
using System.Collections.Generic;
using System.Linq;
using DiffPlex;
using DiffPlex.Model;
using Lornetec.PDF.Compare.Models;
using Lornetec.PDF.PDFium;
using Lornetec.PDF.PDFiumTextExtraction;

namespace Lornetec.PDF.Compare
{
    /// <summary>
    /// Compares the words of two PDFs: the changed runs with their boxes on each side, and the
    /// matching positions of the unchanged runs for synchronised scrolling.
    /// </summary>
    public class PdfComparer
    {
        private readonly TextExtractor _textExtractor;

        public PdfComparer(TextExtractor textExtractor)
        {
            _textExtractor = textExtractor;
        }

        public (List<Change> Changes, List<ScrollMapEntry> ScrollMap) Compare(string olderPdfPath, string newerPdfPath)
        {
            var older = _textExtractor.ExtractWords(olderPdfPath);
            var newer = _textExtractor.ExtractWords(newerPdfPath);
            var diff = Differ.Instance.CreateCustomDiffs(
                string.Join("\n", older.Select(w => w.Text)),
                string.Join("\n", newer.Select(w => w.Text)),
                false,
                text => text.Length == 0 ? new string[0] : text.Split('\n'));

            var changes = new List<Change>();
            var scrollMap = new List<ScrollMapEntry>();
            int olderIndex = 0, newerIndex = 0;
            // A closing empty block after the last words carries the trailing unchanged run.
            foreach (var block in diff.DiffBlocks.Concat(new[] { new DiffBlock(older.Count, 0, newer.Count, 0) }))
            {
                AddScrollMapEntries(scrollMap, older, newer, olderIndex, newerIndex, block.DeleteStartA - olderIndex);
                AddChanges(changes, LineRuns(older, block.DeleteStartA, block.DeleteCountA), LineRuns(newer, block.InsertStartB, block.InsertCountB));
                olderIndex = block.DeleteStartA + block.DeleteCountA;
                newerIndex = block.InsertStartB + block.InsertCountB;
            }

            return (changes, scrollMap);
        }

        /// <summary>
        /// One entry at the start of an unchanged run and one wherever either side turns a page in it.
        /// </summary>
        private static void AddScrollMapEntries(List<ScrollMapEntry> scrollMap, IReadOnlyList<PDFiumWord> older, IReadOnlyList<PDFiumWord> newer, int olderStart, int newerStart, int count)
        {
            for (var i = 0; i < count; i++)
            {
                var olderBox = older[olderStart + i].Box;
                var newerBox = newer[newerStart + i].Box;
                if (i == 0 || olderBox.Page != older[olderStart + i - 1].Box.Page || newerBox.Page != newer[newerStart + i - 1].Box.Page)
                {
                    scrollMap.Add(new ScrollMapEntry { OlderPage = olderBox.Page, OlderTop = olderBox.Top, NewerPage = newerBox.Page, NewerTop = newerBox.Top });
                }
            }
        }

        /// <summary>
        /// Pairs the line runs of a diff block side by side: a pair is a change, a run left over on
        /// the older side a deletion, one on the newer side an insertion.
        /// </summary>
        private static void AddChanges(List<Change> changes, List<(string Text, PdfBox Box)> olderRuns, List<(string Text, PdfBox Box)> newerRuns)
        {
            for (var i = 0; i < Math.Max(olderRuns.Count, newerRuns.Count); i++)
            {
                var older = i < olderRuns.Count ? olderRuns[i] : default;
                var newer = i < newerRuns.Count ? newerRuns[i] : default;
                changes.Add(new Change
                {
                    Id = changes.Count + 1,
                    Type = older.Box == null ? ChangeType.Inserted : newer.Box == null ? ChangeType.Deleted : ChangeType.Changed,
                    OlderText = older.Text,
                    NewerText = newer.Text,
                    Older = older.Box,
                    Newer = newer.Box
                });
            }
        }

        /// <summary>
        /// Splits words into runs that each stay on one line of one page, with the box around each run.
        /// </summary>
        private static List<(string Text, PdfBox Box)> LineRuns(IReadOnlyList<PDFiumWord> words, int start, int count)
        {
            var runs = new List<(string Text, PdfBox Box)>();
            for (var i = start; i < start + count; i++)
            {
                var box = words[i].Box;
                var last = runs.Count == 0 ? null : runs[runs.Count - 1].Box;
                if (last == null || last.Page != box.Page || box.Bottom >= last.Top || box.Top <= last.Bottom)
                {
                    runs.Add((words[i].Text, new PdfBox { Page = box.Page, Left = box.Left, Bottom = box.Bottom, Right = box.Right, Top = box.Top }));
                    continue;
                }

                runs[runs.Count - 1] = (runs[runs.Count - 1].Text + " " + words[i].Text, new PdfBox
                {
                    Page = box.Page,
                    Left = Math.Min(last.Left, box.Left),
                    Bottom = Math.Min(last.Bottom, box.Bottom),
                    Right = Math.Max(last.Right, box.Right),
                    Top = Math.Max(last.Top, box.Top)
                });
            }

            return runs;
        }
    }
}
