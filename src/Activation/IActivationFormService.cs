/*
 * Declares a contract for opening and later closing an activation form.
 */
namespace Lornetec.CompareTool.Activation
{
    public interface IActivationFormService
    {
        void ShowActivationForm();

        void CloseActivateForm();
    }
}
