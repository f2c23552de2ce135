/*
 * Receives a WPF ValidationResult together with the name of the property it applies to.
 */
using System.Windows.Controls;

namespace Lornetec.CompareTool.Activation
{
    public interface IValidationRuleRecipient
    {
        void OnValidationResult(ValidationResult res, string propertyName);
    }
}
