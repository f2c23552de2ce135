/*
 * Exposes only a read-only WasTcAccepted flag.
 */
namespace Lornetec.CompareTool.TermsAndConditions
{
    public interface ISettingsFacade
    {
        bool WasTcAccepted { get; }
    }
}
