/*
 * Enumerates None, Manual, CurrentUser and LocalMachine; None is zero and therefore the default
 * value.
 */
namespace Lornetec.CompareTool.Activation
{
    public enum PolicyType
    {
        None,
        Manual,
        CurrentUser,
        LocalMachine
    }
}
