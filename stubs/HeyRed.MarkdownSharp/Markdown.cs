// Stand-in for HeyRed.MarkdownSharp, which is not served here: Markdown.Transform hands the text
// on to Markdig.
namespace HeyRed.MarkdownSharp
{
    /// <summary>Turns Markdown text into HTML.</summary>
    public class Markdown
    {
        public string Transform(string text)
        {
            return Markdig.Markdown.ToHtml(text ?? string.Empty);
        }
    }
}
