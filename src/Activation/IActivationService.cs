/*
 * Declares one activation-handling operation that takes no inputs and returns nothing.
 */
namespace Lornetec.CompareTool.Activation
{
    public interface IActivationService
    {
        void HandleActivation();
    }
}
