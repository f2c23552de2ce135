/*
 * Provides UTF-8 conversions between strings and bytes, and turns a parsed semantic version into
 * one whose build number is split into two fields. The two private helpers do the splitting for
 * VersionResolver.
 */
using System;
using System.Text;
using NuGet;

namespace Lornetec.CompareTool.Updater
{
    public static class UpdateHelper
    {
        public static string BytesToString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public static byte[] StringToBytes(this string stringValue)
        {
            return Encoding.UTF8.GetBytes(stringValue);
        }

        public static LornetecSemanticVersion VersionResolver(string version)
        {
            SemanticVersion semVer = SemanticVersion.Parse(version);
            // The build number packs two values. For example, "3.2.1507" has build 1507, which
            // becomes minor 15 (1507/100 floored) and hotfix 7 (1507 % 100), giving 3.2.15.7.
            int minorFromVersion = MinorFromVersion(semVer.Version.Build);
            int hotfixFromVersion = HotfixFromVersion(semVer.Version.Build);

            return new LornetecSemanticVersion(
                new SemanticVersion(
                    major: semVer.Version.Major,
                    minor: semVer.Version.Minor,
                    build: minorFromVersion,
                    revision: hotfixFromVersion),
                semVer.SpecialVersion);
        }

        private static int HotfixFromVersion(int value)
        {
            return value % 100;
        }

        private static int MinorFromVersion(int value)
        {
            return (int)Math.Floor(value / 100d);
        }
    }
}
