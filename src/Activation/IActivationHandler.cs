/*
 * Declares one parameterless HandleActivation call that returns nothing.
 */
namespace Lornetec.CompareTool.Activation
{
    public interface IActivationHandler
    {
        void HandleActivation();
    }
}
