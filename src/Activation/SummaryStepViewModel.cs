/*
 * Shows the wizard's closing summary of an activation. On arrival it takes the activation details
 * stored in the wizard's shared context, and its text properties format them for binding.
 * Finishing first tells the validator that activation changed, then runs the transition
 * controller's finish command.
 */
using System.Threading.Tasks;
using Lornetec.CompareTool.MvvmWizard.Classes;
using Lornetec.Licensing;
using Lornetec.WPF;

namespace Lornetec.CompareTool.Activation
{
    public class SummaryStepViewModel : StepViewModelBase
    {
        private readonly Validator validator;
        private ActivationDetails activationDetails;

        public SummaryStepViewModel(Validator validator)
        {
            this.validator = validator;
        }

        public SafeCommand FinishCmd => new SafeCommand(Finish);

        private void Finish()
        {
            validator.ActivationChangedTrigger(false);

            TransitionController.FinishCommand.Execute(null);
        }

        public string LicensedTo => ActivationDetails.ProductFor;
        public string LicensedType => ActivationDetails.IsTrial ? "Trial" : "Full";

        /// <summary>
        /// Both a null detail object and a null use count give "No use limit"; otherwise a trial
        /// with 1 use left gives "Trial licence with 1 use remaining", and a full licence with 3
        /// gives "Licence with 3 uses remaining".
        /// </summary>
        public string ExpiresAt =>
            ActivationDetails?.LicenseRemaining != null
                ? $"{(ActivationDetails.IsTrial ? "Trial licence" : "Licence")} with {ActivationDetails.LicenseRemaining} use{(ActivationDetails.LicenseRemaining.Value == 1 ? "" : "s")} remaining"
                : "No use limit";

        public ActivationDetails ActivationDetails
        {
            get => activationDetails;
            private set => activationDetails = value;
        }

        public override Task OnTransitedTo(TransitionContext transitionContext)
        {
            // The "as" cast yields null when the shared entry holds another type.
            ActivationDetails =
                transitionContext.SharedContext[ActivationDialogHelper.ActivationDetailsKey] as
                    ActivationDetails;

            return base.OnTransitedTo(transitionContext);
        }
    }
}
