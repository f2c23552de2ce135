/*
 * Lists five activation steps: initial, product key, trial, purchase and summary.
 */
namespace Lornetec.CompareTool.Activation
{
    public enum ActivationFlow
    {
        InitialStep,
        ProductKey,
        TrialStep,
        PurchaseStep,
        SummaryStep
    }
}
