using System;
using System.IO;
using Lornetec.Utilities.Core;
using Newtonsoft.Json;

namespace Lornetec.Licensing
{
    /// <summary>
    /// An activation as the older activation file holds it; times are Unix seconds.
    /// </summary>
    public class LegacyActivation
    {
        private static readonly TimeSpan FullLicenseGracePeriod = TimeSpan.FromDays(30);

        public string ValidatedName { get; set; }

        public string ActivationString { get; set; }

        public bool IsTrial { get; set; }

        /// <summary>Null for a licence that does not expire.</summary>
        public long? Expires { get; set; }

        /// <summary>When the activation was made.</summary>
        public long? Issued { get; set; }

        /// <summary>
        /// False when the clock reads earlier than the activation date (set back to stretch a licence).
        /// </summary>
        public bool IsCurrent(DateTime utcNow)
        {
            return Issued == null || TimeUtils.SinceUnixTime(utcNow, Issued.Value) >= TimeSpan.Zero;
        }

        /// <summary>
        /// A full licence keeps working for 30 days past its expiry, a trial not at all.
        /// </summary>
        public bool IsWithinGracePeriod(DateTime utcNow)
        {
            return Expires == null ||
                   TimeUtils.SinceUnixTime(utcNow, Expires.Value) <= (IsTrial ? TimeSpan.Zero : FullLicenseGracePeriod);
        }
    }

    /// <summary>
    /// Reads and removes the older activation file (JSON).
    /// </summary>
    public class LegacyActivationStore
    {
        public string FilePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lornetec", "CompareTool.activation");

        /// <summary>
        /// The stored activation, or null when there is none or the file cannot be read as one.
        /// </summary>
        public LegacyActivation GetPersisted()
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<LegacyActivation>(File.ReadAllText(FilePath));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void DestroyPersisted()
        {
            File.Delete(FilePath);
        }
    }
}
