/*
 * Immutable pairing of a NuGet SemanticVersion with a separate special-version string. Both are
 * stored as given, without validation or null checks, and exposed read-only.
 */
using NuGet;

namespace Lornetec.CompareTool.Updater
{
    public class LornetecSemanticVersion
    {
        private readonly SemanticVersion _semanticVersion;
        private readonly string _specialVersion;

        public LornetecSemanticVersion(SemanticVersion version, string specialVersion)
        {
            _semanticVersion = version;
            _specialVersion = specialVersion;
        }

        public SemanticVersion SemanticVersion
        {
            get { return _semanticVersion; }
        }

        public string SpecialVersion
        {
            get { return _specialVersion; }
        }
    }
}
