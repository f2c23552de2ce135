/*
 * Holds the result of an activation: key, error text, target product, optional remaining license
 * count and trial flag.
 */
namespace Lornetec.CompareTool.Activation
{
    public class ActivationDetails
    {
        public string ProductKey { get; set; }

        public string Error { get; set; }

        public string ProductFor { get; set; }

        public int? LicenseRemaining { get; set; }

        public bool IsTrial { get; set; }
    }
}
