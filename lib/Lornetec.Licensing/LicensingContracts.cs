using System;
using System.Reactive;

namespace Lornetec.Licensing
{
    public enum ActivationErrorType
    {
        None,
        ServerUnavailable,
        InvalidKey,
        RevokedLicense
    }

    /// <summary>Thrown by the older Activate when the licence server refuses the key.</summary>
    public class LicenseValidationException : Exception
    {
        public LicenseValidationException(string message) : base(message)
        {
        }
    }

    /// <summary>Confirms that an activation was issued by the licence server for these identifiers.</summary>
    public interface IActivationVerifier
    {
        bool VerifyActivation(LegacyActivation activation, string identifiers);
    }

    /// <summary>Ticks first at start, then every interval; the Validator re-checks its licence on them.</summary>
    public interface IIntervalsEmitter
    {
        IObservable<Unit> Signals(DateTimeOffset start, TimeSpan interval);
    }

    public interface IProductNameProvider
    {
        string ProductName { get; }
    }
}
