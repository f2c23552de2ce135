/*
 * Declares two calls, one to show and one to close the activation form.
 */
namespace Lornetec.CompareTool.Activation
{
    public interface IActivationDialogService
    {
        void ShowActivationForm();
        void CloseActivateForm();
    }
}
